/*
 * View modes for the advanced editor, either a single view or a grid.
 */
namespace SelraTix.UI.AdvancedEditor
{
	public enum AdvancedEditorViewType
	{
		Single,
		Grid
	}
}
