/*
 * Code-behind for the INI file editor view that only loads its XAML.
 */
using System.Windows.Controls;

namespace SelraTix.UI.IniFiles;

public partial class IniFileEditorView : UserControl
{
    public IniFileEditorView()
    {
        InitializeComponent();
    }
}
