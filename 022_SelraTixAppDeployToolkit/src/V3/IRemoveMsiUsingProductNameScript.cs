/*
 * Extends the shared product-name removal settings with an exact-match flag and separate include
 * and exclude filter lists.
 */
namespace SelraTix.AppDeployToolkit.V3;

public interface IRemoveMsiUsingProductNameScript : SelraTix.AppDeployToolkit.IRemoveMsiUsingProductNameScript, IUpgradeAction
{
    bool Exact { get; set; }

    List<RemoveMsiUsingProductNameFilterScript> IncludedApplications { get; set; }

    List<RemoveMsiUsingProductNameFilterScript> ExcludedApplications { get; set; }
}
