namespace MasterWrapper.UI.PostActions;

/// <summary>
/// The actions after repair.
/// </summary>
internal class PostRepairViewModel : BasePostActionViewModel
{
    public PostRepairViewModel(MwAppSettings settings)
        : base(settings, project => project.DeployApplicationPs1File.PostRepair)
    {
    }
}
