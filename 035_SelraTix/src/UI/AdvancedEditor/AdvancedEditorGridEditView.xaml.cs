#region

using System.Windows;
using System.Windows.Input;

#endregion

namespace SelraTix.UI.AdvancedEditor;

public partial class AdvancedEditorGridEditView
{
    #region Events

    public event GridItemGotFocusEventHandler GridItemGotFocus;

    #endregion

    #region Constructors

    public AdvancedEditorGridEditView()
    {
        InitializeComponent();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Mouse down and got-focus both report the sender as the focused grid item.
    /// </summary>
    private void SelectOnMouseDown(
        object sender,
        MouseButtonEventArgs e)
    {
        // GridItemGotFocus is raised without a null check, so a handler must be attached before
        // any input arrives.
        this.GridItemGotFocus(this, new GridItemGotFocusEventArgs(sender as FrameworkElement));
    }

    private void SelectOnGotFocus(
        object sender,
        RoutedEventArgs e)
    {
        this.GridItemGotFocus(this, new GridItemGotFocusEventArgs(sender as FrameworkElement));
    }

    #endregion
}
