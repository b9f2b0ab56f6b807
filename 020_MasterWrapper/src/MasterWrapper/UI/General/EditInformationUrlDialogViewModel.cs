using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Validation;
using MasterWrapper.UI.Validations;

namespace MasterWrapper.UI.General;

/// <summary>
/// The package's information URL, edited as a copy; only http and https addresses are accepted.
/// </summary>
internal partial class EditInformationUrlDialogViewModel : ObservableValidatorExt
{
    [ValidUrl(ErrorMessage = "Enter a valid http or https URL.")]
    [NotifyDataErrorInfo]
    [ObservableProperty]
    private string? _informationUrl;

    [RelayCommand]
    private void Save()
    {
        Validate();
    }
}
