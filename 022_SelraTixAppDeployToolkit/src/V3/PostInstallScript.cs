/*
 * The Post-Installation phase of a version 3 script, with Set-RegistryKey as its detection command
 * name.
 */
namespace SelraTix.AppDeployToolkit.V3;

public class PostInstallScript : PostInstallPhaseFragment
{
    public PostInstallScript(ITextFragment ps1File) : base(ps1File,
        new InstallPhaseFragmentMatcher("Post-Installation"), "Set-RegistryKey")
    {
    }
}
