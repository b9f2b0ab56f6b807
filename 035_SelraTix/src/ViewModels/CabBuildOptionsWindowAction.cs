/*
 * Outcomes of the cab build options window: build now, build later or cancel.
 */
namespace SelraTix.ViewModels
{
	public enum CabBuildOptionsWindowAction
	{
		BuildNow,
		BuildLater,
		Cancel
	}
}
