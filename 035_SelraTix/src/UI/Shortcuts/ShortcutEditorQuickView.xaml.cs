/*
 * Code-behind for the shortcut editor quick view, which only loads its XAML.
 */
using System.Windows.Controls;

namespace SelraTix.UI.Shortcuts;

public partial class ShortcutEditorQuickView : UserControl
{
    public ShortcutEditorQuickView()
    {
        InitializeComponent();
    }
}
