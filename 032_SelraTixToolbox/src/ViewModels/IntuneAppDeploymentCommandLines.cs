/*
 * Holds the install and uninstall command lines for an app deployment, both required, and edits
 * them together through a dialog. Edit builds a copy with the same two values and shows it in a
 * content dialog. Both values are written back only when the dialog ends with the primary result;
 * any other result drops the copy and leaves the current values unchanged.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WPF.Commons.Validation;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Wpf.Ui;

namespace SelraTix.Toolbox.ViewModels;

internal partial class IntuneAppDeploymentCommandLines
    : ObservableValidatorExt
{
    private readonly IContentDialogService _contentDialogService;

    [Required(ErrorMessage = "Install command line is required.")]
    [NotifyDataErrorInfo]
    [ObservableProperty]
    private string _installationCommandLine;

    [Required(ErrorMessage = "Uninstall command line is required.")]
    [NotifyDataErrorInfo]
    [ObservableProperty]
    private string _uninstallationCommandLine;

    public IntuneAppDeploymentCommandLines(
        IContentDialogService contentDialogService)
    {
        _contentDialogService = contentDialogService;
    }

    private IntuneAppDeploymentCommandLines(
            IntuneAppDeploymentCommandLines self,
            IContentDialogService contentDialogService)
        : this(contentDialogService)
    {
        // Setting the fields directly skips the generated setters, so the copy raises no change or
        // validation events here.
        _installationCommandLine = self.InstallationCommandLine;
        _uninstallationCommandLine = self.UninstallationCommandLine;
    }

    [RelayCommand]
    private async Task Edit()
    {
        var editedModel = new IntuneAppDeploymentCommandLines(
            self: this, _contentDialogService);
        editedModel.Validate();
        var dialogResult = await _contentDialogService.ShowEditContentDialogAsync(
            "Edit Deployment Command Line", editedModel);
        if (dialogResult is Wpf.Ui.Controls.ContentDialogResult.Primary)
        {
            // Both values are copied even if only one was edited; each assignment goes through its
            // generated setter and is validated again.
            this.InstallationCommandLine = editedModel.InstallationCommandLine;
            this.UninstallationCommandLine = editedModel.UninstallationCommandLine;
        }
    }
}
