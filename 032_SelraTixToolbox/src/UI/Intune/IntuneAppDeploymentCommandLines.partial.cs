using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;

namespace SelraTix.Toolbox.UI.Intune;

internal partial class IntuneAppDeploymentCommandLines : ObservableValidatorExt
{
    private readonly IDialogManager _dialogManager;

    /// <summary>
    /// Required rejects null, empty and whitespace-only strings. Both lines start unset, so a new
    /// instance is invalid until both are filled.
    /// </summary>
    [ObservableProperty]
    [NotifyDataErrorInfo]
    [Required(ErrorMessage = "Install command line is required.")]
    public partial string InstallationCommandLine { get; set; }

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [Required(ErrorMessage = "Uninstall command line is required.")]
    public partial string UninstallationCommandLine { get; set; }

    public IntuneAppDeploymentCommandLines(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
    }

    /// <summary>
    /// Copies both command lines and shares the same dialog manager. The clone is edited in place
    /// of this instance.
    /// </summary>
    private IntuneAppDeploymentCommandLines(IntuneAppDeploymentCommandLines self) // Creates a clone of the instance.
    {
        _dialogManager = self._dialogManager;
        InstallationCommandLine = self.InstallationCommandLine;
        UninstallationCommandLine = self.UninstallationCommandLine;
    }

    [RelayCommand]
    private async Task Edit()
    {
        // We create a clone then open the dialog using it as its dependent source.
        // It allows the user to edit the clone and close the dialog without updating the original model.
        // We also validate the clone upon creation otherwise UI will not update.
        var editedModel = new IntuneAppDeploymentCommandLines(this);
        editedModel.Validate();
        var result = await _dialogManager.ShowDialogAsync(editedModel);

        // Both command lines are copied back together, and only on the primary result. Any other
        // result leaves the original untouched.
        if (result == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
        {
            InstallationCommandLine = editedModel.InstallationCommandLine;
            UninstallationCommandLine = editedModel.UninstallationCommandLine;
        }
    }
}
