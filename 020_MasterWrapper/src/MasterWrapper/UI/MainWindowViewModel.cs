using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

namespace MasterWrapper.UI;

/// <summary>
/// State of the main window: the window-wide progress ring, and whether the window may close with
/// the project's unsaved changes.
/// </summary>
internal partial class MainWindowViewModel : ObservableRecipient
{
    private readonly IAppDeployToolkitProjectManager _appDeployToolkitProjectManager;

    [ObservableProperty]
    private bool _isProgressVisible;

    public MainWindowViewModel(IAppDeployToolkitProjectManager appDeployToolkitProjectManager)
    {
        _appDeployToolkitProjectManager = appDeployToolkitProjectManager;
        Messenger.Register<MainWindowViewModel, RequestWindowProgressMessage>(this, (r, m) => r.IsProgressVisible = m.Show);
    }

    /// <summary>
    /// True when there is nothing to save, or the user saved or discarded the changes.
    /// </summary>
    public async Task<bool> CanCloseAsync()
    {
        var canClose = false;
        await _appDeployToolkitProjectManager.CheckIfSaveNeeded(() => canClose = true);
        return canClose;
    }
}
