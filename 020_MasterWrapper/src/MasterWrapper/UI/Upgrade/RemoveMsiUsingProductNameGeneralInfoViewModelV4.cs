using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Controls;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;
using NameMatchType = SelraTix.AppDeployToolkit.V4.RemoveMsiUsingProductNameScript.RemoveMsiUsingProductNameMatchType;

namespace MasterWrapper.UI.Upgrade;

/// <summary>
/// Product name, how it is matched, parameters and error handling of a v4 "remove MSI by product
/// name" action, edited in DataCardEditDialog.
/// </summary>
[DataCardMetadata(Name = "Remove MSI using product name")]
internal partial class RemoveMsiUsingProductNameGeneralInfoViewModelV4 : ObservableValidatorExt
{
    private readonly IDialogManager _dialogManager;

    [ObservableProperty]
    [Required(ErrorMessage = "Product name is required.")]
    [NotifyDataErrorInfo]
    [property: DataCardMetadata(Name = "Product name", Description = "Name of the applications to uninstall.")]
    private string? _productName;

    [ObservableProperty]
    [property: DataCardMetadata(Name = "Name match", Description = "How the product name is matched.", ItemSource = nameof(NameMatchTypes), IsEditable = false)]
    private NameMatchType? _nameMatchType;

    [ObservableProperty]
    [property: DataCardMetadata(Name = "Uninstall parameters", Description = "Adds to the default parameters specified in the PSADT configuration file.")]
    private string? _parameters;

    [ObservableProperty]
    [property: DataCardMetadata(Name = "Continue on error", Description = "Continue if an error occurred while trying to start the process.")]
    private bool _continueOnError;

    public RemoveMsiUsingProductNameGeneralInfoViewModelV4(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
    }

    public static IReadOnlyList<NameMatchType> NameMatchTypes { get; } = Enum.GetValues<NameMatchType>();

    public RemoveMsiUsingProductNameGeneralInfoViewModelV4 Clone()
    {
        return new RemoveMsiUsingProductNameGeneralInfoViewModelV4(_dialogManager)
        {
            ProductName = ProductName,
            NameMatchType = NameMatchType,
            Parameters = Parameters,
            ContinueOnError = ContinueOnError,
        };
    }

    /// <summary>
    /// Edits a copy; confirmed values are copied back.
    /// </summary>
    [RelayCommand]
    private async System.Threading.Tasks.Task Edit()
    {
        var copy = Clone();
        if (await _dialogManager.ShowDialogAsync(copy) == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
        {
            ProductName = copy.ProductName;
            NameMatchType = copy.NameMatchType;
            Parameters = copy.Parameters;
            ContinueOnError = copy.ContinueOnError;
        }
    }

    [RelayCommand]
    private void Save()
    {
        Validate();
    }
}
