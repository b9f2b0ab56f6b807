using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Signature;
using SelraTix.WinUI.Commons.Dialogs;
using MasterWrapper.UI.Progress;
using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.DigitalSignature;

/// <summary>
/// The Digital signature page: the signing method (Azure Artifact Signing) and signing the saved
/// project's script files with it.
/// </summary>
internal partial class DigitalSignaturePageViewModel : ObservableObject, IProjectActionProcessor
{
    private readonly IAppDeployToolkitProjectManager _appDeployToolkitProjectManager;
    private readonly IDialogManager _dialogManager;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SignCommand))]
    private bool _isProjectSaved;

    public DigitalSignaturePageViewModel(IAppDeployToolkitProjectManager appDeployToolkitProjectManager, IDialogManager dialogManager, SigningSettings signingSettings)
    {
        _appDeployToolkitProjectManager = appDeployToolkitProjectManager;
        _dialogManager = dialogManager;
        SigningMethod = new TrustedSigningViewModel(signingSettings);
    }

    [ObservableProperty]
    private ISigningMethodViewModel _signingMethod;

    public void Process(ProjectActionProcessorArgs args)
    {
        if (args.Action is ProjectAction.Open or ProjectAction.Saved)
        {
            IsProjectSaved = !args.Project.IsDraft;
        }
        else if (args.Action == ProjectAction.Close)
        {
            IsProjectSaved = false;
        }
    }

    [RelayCommand]
    private async Task Edit()
    {
        var viewModel = new DigitalSignatureViewModel(SigningMethod.Clone());
        if (await _dialogManager.ShowDialogAsync(viewModel) == ContentDialogResult.Primary)
        {
            viewModel.SigningMethod.SaveToSettings();
            SigningMethod = viewModel.SigningMethod;
        }
    }

    /// <summary>
    /// Saves pending changes first, then signs the project's signable files in place.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsProjectSaved))]
    private async Task Sign()
    {
        if (!await _appDeployToolkitProjectManager.Save())
        {
            return;
        }

        var project = _appDeployToolkitProjectManager.GetProject()!;
        var signables = project.FilesAndFolders.Signables
            .Where(signable => System.IO.File.Exists(System.IO.Path.Combine(project.Path!, signable)))
            .ToList();
        var method = SigningMethod;
        await _dialogManager.ShowProgressDialogAsync(new ProgressDialogViewModel(callback => method.Sign(project.Path!, signables, callback)));
    }
}
