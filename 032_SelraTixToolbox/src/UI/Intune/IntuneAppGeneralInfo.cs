using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Graph.Beta.Models;
using Microsoft.UI.Xaml.Controls;
using SelraTix.Toolbox.UI.Validations;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;

namespace SelraTix.Toolbox.UI.Intune;

/// <summary>
/// The app information section of an Intune app: name, version, publisher, description and the
/// fields Intune shows in the company portal. Intune requires name, publisher and description.
/// </summary>
internal partial class IntuneAppGeneralInfo : ObservableValidatorExt
{
    private readonly IDialogManager _dialogManager;

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [Required(ErrorMessage = "Name is required.")]
    public partial string Name { get; set; }

    [ObservableProperty]
    public partial string Version { get; set; }

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [Required(ErrorMessage = "Publisher is required.")]
    public partial string Publisher { get; set; }

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [Required(ErrorMessage = "Description is required.")]
    public partial string Description { get; set; }

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [ValidUrl(ErrorMessage = "Information URL must be an http or https address.")]
    public partial string InformationUrl { get; set; }

    [ObservableProperty]
    public partial string Packager { get; set; }

    [ObservableProperty]
    public partial string Owner { get; set; }

    [ObservableProperty]
    public partial LogoSource Logo { get; set; }

    [ObservableProperty]
    public partial ObservableCollection<SelectableMobileAppCategory> Categories { get; set; }

    /// <summary>
    /// Every category of the tenant is offered, none selected.
    /// </summary>
    public IntuneAppGeneralInfo(IDialogManager dialogManager, IEnumerable<MobileAppCategory> categories)
    {
        _dialogManager = dialogManager;
        Categories = [.. categories.Select(category => new SelectableMobileAppCategory(category))];
    }

    /// <summary>
    /// The clone edited by the dialog; its categories are copies, so unticking one in a cancelled
    /// dialog changes nothing here.
    /// </summary>
    private IntuneAppGeneralInfo(IntuneAppGeneralInfo self)
    {
        _dialogManager = self._dialogManager;
        Name = self.Name;
        Version = self.Version;
        Publisher = self.Publisher;
        Description = self.Description;
        InformationUrl = self.InformationUrl;
        Packager = self.Packager;
        Owner = self.Owner;
        Logo = self.Logo;
        Categories = [.. self.Categories.Select(category => new SelectableMobileAppCategory(category))];
    }

    [RelayCommand]
    private async Task Edit()
    {
        var editedModel = new IntuneAppGeneralInfo(this);
        editedModel.Validate();

        if (await _dialogManager.ShowDialogAsync(editedModel) == ContentDialogResult.Primary)
        {
            Name = editedModel.Name;
            Version = editedModel.Version;
            Publisher = editedModel.Publisher;
            Description = editedModel.Description;
            InformationUrl = editedModel.InformationUrl;
            Packager = editedModel.Packager;
            Owner = editedModel.Owner;
            Categories = editedModel.Categories;
        }
    }
}
