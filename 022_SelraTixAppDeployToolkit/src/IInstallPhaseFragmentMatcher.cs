/*
 * Locates an install phase composite fragment in a text fragment; the result may be null.
 */
namespace SelraTix.AppDeployToolkit;

public interface IInstallPhaseFragmentMatcher
{
    InstallPhaseCompositeFragment? Match(ITextFragment? ps1File);
}
