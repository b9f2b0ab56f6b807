/*
 * Binds the Post sub-phase of the Uninstall function, with Remove-ADTRegistryKey as the detection
 * key command.
 */
namespace SelraTix.AppDeployToolkit.V4;
public class PostUninstallScript : PostInstallPhaseFragment
{
    public PostUninstallScript(ITextFragment ps1File)
        : base(ps1File, new InstallPhaseFragmentMatcher("Uninstall", "Post"), "Remove-ADTRegistryKey")
    {
    }
}
