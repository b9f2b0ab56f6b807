/*
 * Code-behind for the shortcut editor flyout, which only loads its XAML.
 */
using SelraTix.ViewModels;

namespace SelraTix.UI.Shortcuts;

public partial class ShortcutEditorFlyout : MahApps.Metro.Controls.Flyout
{
    public ShortcutEditorFlyout()
    {
        InitializeComponent();
    }
}
