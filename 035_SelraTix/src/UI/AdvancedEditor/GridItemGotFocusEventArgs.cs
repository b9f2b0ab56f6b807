using System;
using System.Windows;

namespace SelraTix.UI.AdvancedEditor;

/// <summary>
/// The grid item (an editor group box, named like its menu entry) that was clicked or focused.
/// </summary>
public class GridItemGotFocusEventArgs : EventArgs
{
    public GridItemGotFocusEventArgs(FrameworkElement focusedElement)
    {
        FocusedElement = focusedElement;
    }

    public FrameworkElement FocusedElement { get; }
}
