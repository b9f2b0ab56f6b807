/*
 * Drag-and-drop contract: Validate checks whether a source may drop on a target, and Drop performs
 * the drop asynchronously.
 */
using System.Threading.Tasks;

namespace SelraTix.UI.FeatureOverview
{
	public interface IFeatureOverviewDropProvider
	{
		bool Validate(object source, object target);
		Task Drop(object source, object target);
	}
}
