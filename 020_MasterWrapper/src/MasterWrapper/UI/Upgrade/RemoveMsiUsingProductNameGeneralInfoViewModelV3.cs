using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Controls;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;

namespace MasterWrapper.UI.Upgrade;

/// <summary>
/// Product name, exact match, parameters and error handling of a v3 "remove MSI by product name"
/// action, edited in DataCardEditDialog.
/// </summary>
[DataCardMetadata(Name = "Remove MSI using product name")]
internal partial class RemoveMsiUsingProductNameGeneralInfoViewModelV3 : ObservableValidatorExt
{
    private readonly IDialogManager _dialogManager;

    [ObservableProperty]
    [Required(ErrorMessage = "Product name is required.")]
    [NotifyDataErrorInfo]
    [property: DataCardMetadata(Name = "Product name", Description = "Name of the applications to uninstall.")]
    private string? _productName;

    [ObservableProperty]
    [property: DataCardMetadata(Name = "Exact name", Description = "Match the product name exactly instead of containing it.")]
    private bool _exactName;

    [ObservableProperty]
    [property: DataCardMetadata(Name = "Uninstall parameters", Description = "Adds to the default parameters specified in the PSADT configuration file.")]
    private string? _parameters;

    [ObservableProperty]
    [property: DataCardMetadata(Name = "Continue on error", Description = "Continue if an error occurred while trying to start the process.")]
    private bool _continueOnError;

    public RemoveMsiUsingProductNameGeneralInfoViewModelV3(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
    }

    public RemoveMsiUsingProductNameGeneralInfoViewModelV3 Clone()
    {
        return new RemoveMsiUsingProductNameGeneralInfoViewModelV3(_dialogManager)
        {
            ProductName = ProductName,
            ExactName = ExactName,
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
            ExactName = copy.ExactName;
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
