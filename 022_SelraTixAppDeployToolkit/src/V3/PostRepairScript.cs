/*
 * The Post-Repair phase of a version 3 script, also with Set-RegistryKey as its detection command
 * name.
 */
namespace SelraTix.AppDeployToolkit.V3;

public class PostRepairScript : PostInstallPhaseFragment
{
    public PostRepairScript(ITextFragment ps1File) : base(ps1File, new InstallPhaseFragmentMatcher("Post-Repair"),
        "Set-RegistryKey")
    {
    }
}
