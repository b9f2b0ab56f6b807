/*
 * Binds the Post sub-phase of the Repair function, with Set-ADTRegistryKey as the detection key
 * command.
 */
namespace SelraTix.AppDeployToolkit.V4;
public class PostRepairScript : PostInstallPhaseFragment
{
    public PostRepairScript(ITextFragment ps1File)
        : base(ps1File, new InstallPhaseFragmentMatcher("Repair", "Post"), "Set-ADTRegistryKey")
    {
    }
}
