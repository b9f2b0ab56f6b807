/*
 * Code-behind for the app search editor view; loads its XAML.
 */
using System.Windows.Controls;

namespace SelraTix.UI.AppSearch
{
    public partial class AppSearchEditorView : UserControl
    {
        public AppSearchEditorView()
        {
            InitializeComponent();
        }
    }
}
