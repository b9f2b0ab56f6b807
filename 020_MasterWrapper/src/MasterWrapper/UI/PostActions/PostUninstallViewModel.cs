namespace MasterWrapper.UI.PostActions;

/// <summary>
/// The actions after uninstallation.
/// </summary>
internal class PostUninstallViewModel : BasePostActionViewModel
{
    public PostUninstallViewModel(MwAppSettings settings)
        : base(settings, project => project.DeployApplicationPs1File.PostUninstall)
    {
    }
}
