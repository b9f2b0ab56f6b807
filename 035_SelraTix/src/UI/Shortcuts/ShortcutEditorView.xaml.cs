using System.Windows.Controls;

namespace SelraTix.UI.Shortcuts;

/// <summary>
/// Interaction logic for ShortcutEditorView.xaml
/// </summary>
public partial class ShortcutEditorView: UserControl
{
    public ShortcutEditorView()
    {
        // ImageContextMenu is attached as IconFrame's ContextMenu, so it opens on right-click, not
        // left-click.
        InitializeComponent();
    }
}
