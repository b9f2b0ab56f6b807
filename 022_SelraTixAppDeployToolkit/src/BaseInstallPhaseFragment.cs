/*
 * Base for phase wrappers: the matcher picks the phase fragment out of the parsed script, and on a
 * match its depth sets the indentation; with no match IsMatch stays false and LeftPadding stays
 * null.
 */
namespace SelraTix.AppDeployToolkit;

public abstract class BaseInstallPhaseFragment
{
    public BaseInstallPhaseFragment(ITextFragment ps1File, IInstallPhaseFragmentMatcher installPhaseFragmentMatcher)
    {
        InstallPhaseFragment = installPhaseFragmentMatcher.Match(ps1File);
        if (InstallPhaseFragment != null)
        {
            this.LeftPadding = ScriptUtils.CalculatePadding(InstallPhaseFragment.Depth);
            this.IsMatch = true;
        }
    }

    public bool IsMatch { get; }

    protected string LeftPadding { get; }

    protected InstallPhaseCompositeFragment? InstallPhaseFragment { get; }
}
