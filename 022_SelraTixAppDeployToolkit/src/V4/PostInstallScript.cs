/*
 * Binds the Post sub-phase of the Install function, with Set-ADTRegistryKey as the detection key
 * command.
 */
namespace SelraTix.AppDeployToolkit.V4;

public class PostInstallScript : PostInstallPhaseFragment
{
    public PostInstallScript(ITextFragment ps1File)
        : base(ps1File, new InstallPhaseFragmentMatcher("Install", "Post"), "Set-ADTRegistryKey")
    {
    }
}
