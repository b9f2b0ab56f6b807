/*
 * Extends the shared product-name removal settings with a filter list, the filters as raw text, a
 * filter editing mode and an optional name match type.
 */
namespace SelraTix.AppDeployToolkit.V4;

public interface IRemoveMsiUsingProductNameScript : SelraTix.AppDeployToolkit.IRemoveMsiUsingProductNameScript, IUpgradeAction
{
    RemoveMsiUsingProductNameScript.RemoveMsiUsingProductNameFiltersEditingMode FiltersEditMode { get; set; }

    string? FiltersText { get; set; }

    List<RemoveMsiUsingProductNameFilterScript> Filters { get; set; }

    RemoveMsiUsingProductNameScript.RemoveMsiUsingProductNameMatchType? NameMatchType { get; set; }
}
