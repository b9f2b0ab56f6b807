/*
 * Code-behind for the advanced-editor grid view. Two handlers forward a clicked or focused child
 * element through GridItemGotFocus, passing it as the event's element. A third marks as selected
 * the editor group box whose name matches a checked menu entry, then scrolls it into view.
 */
#region

using System.Linq;
using System.Windows;
using System.Windows.Input;

#endregion

namespace SelraTix.UI.AdvancedEditor;

public partial class AdvancedEditorGridView
{
    #region Events

    public event GridItemGotFocusEventHandler GridItemGotFocus;

    #endregion

    #region Constructors

    public AdvancedEditorGridView()
    {
        InitializeComponent();
    }

    #endregion

    #region Methods

    private void SelectOnMouseDown(
        object sender,
        MouseButtonEventArgs e)
    {
        // The `as` cast yields null when the sender is not a FrameworkElement, so the event args
        // then carry null.
        this.GridItemGotFocus(this, new GridItemGotFocusEventArgs(sender as FrameworkElement));
    }

    /// <summary>
    /// Selects the editor named like the checked menu entry (the others are deselected) and brings
    /// it into view.
    /// </summary>
    public void AdvancedEditor_MenuItemChecked(
        object sender,
        RoutedEventArgs e)
    {
        // The match works by name: FindName looks the menu item's Name up in this view's
        // namescope, so it only succeeds when a group box has the same name.
        if (sender is FrameworkElement menuItem && FindName(menuItem.Name) is AdvancedEditorGroupBox selected)
        {
            foreach (var groupBox in EditorsPanel.Children.OfType<AdvancedEditorGroupBox>())
            {
                // Only direct group-box children of EditorsPanel are toggled; if the matched box
                // is not one of them, every box is deselected.
                groupBox.IsEditorSelected = groupBox == selected;
            }

            selected.BringIntoView();
        }
    }

    private void SelectOnGotFocus(
        object sender,
        RoutedEventArgs e)
    {
        this.GridItemGotFocus(this, new GridItemGotFocusEventArgs(sender as FrameworkElement));
    }

    #endregion
}
