namespace MasterWrapper.UI.PostActions;

/// <summary>
/// The actions after installation.
/// </summary>
internal class PostInstallViewModel : BasePostActionViewModel
{
    public PostInstallViewModel(MwAppSettings settings)
        : base(settings, project => project.DeployApplicationPs1File.PostInstall)
    {
    }
}
