/*
 * Signature for handlers of the grid view's item-focus notification.
 */
namespace SelraTix.UI.AdvancedEditor;

public delegate void GridItemGotFocusEventHandler(object sender, GridItemGotFocusEventArgs e);
