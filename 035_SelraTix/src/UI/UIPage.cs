/*
 * Top-level pages the UI can show: startup, advanced editor and table editor.
 */
namespace SelraTix.UI
{
	public enum UIPage
	{
		Startup,
		AdvancedEditor,
		TableEditor
	}
}
