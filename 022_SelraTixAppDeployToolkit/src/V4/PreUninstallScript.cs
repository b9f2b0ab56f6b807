/*
 * Binds the Pre sub-phase of the Uninstall function. The protected constructor lets a derived type
 * supply its own matcher.
 */
namespace SelraTix.AppDeployToolkit.V4;
public class PreUninstallScript : PreInstallPhaseFragment
{
    public PreUninstallScript(ITextFragment ps1File)
        : this(ps1File, new InstallPhaseFragmentMatcher("Uninstall", "Pre"))
    { }

    protected PreUninstallScript(ITextFragment ps1File, IInstallPhaseFragmentMatcher installPhaseFragmentMatcher)
        : base(ps1File, installPhaseFragmentMatcher)
    { }
}
