/*
 * The Post-Uninstallation phase of a version 3 script, with Remove-RegistryKey as its detection
 * command name.
 */
namespace SelraTix.AppDeployToolkit.V3;

public class PostUninstallScript : PostInstallPhaseFragment
{
    public PostUninstallScript(ITextFragment ps1File) : base(ps1File,
        new InstallPhaseFragmentMatcher("Post-Uninstallation"), "Remove-RegistryKey")
    {
    }
}
