using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Validation;
using MasterWrapper.UI.Detection;

namespace MasterWrapper.UI.Settings;

/// <summary>
/// The registry key new projects' detection command writes, edited as a copy in
/// EditRegistryKeyDetectionMethodDialog.
/// </summary>
internal partial class RegistryKeyDetectionMethodViewModel : ObservableValidatorExt
{
    [ValidRegistryKeyPathSyntax(ErrorMessage = "Remove colon after hive name.")]
    [NotifyDataErrorInfo]
    [ObservableProperty]
    private string? _keyPath;

    [RelayCommand]
    private void Save()
    {
        Validate();
    }
}
