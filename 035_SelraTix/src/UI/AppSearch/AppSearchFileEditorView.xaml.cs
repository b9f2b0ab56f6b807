/*
 * Code-behind for a WPF user control whose content and bindings come from XAML; the constructor
 * only loads it.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.UI.AppSearch
{
    /// <summary>
    /// Interaction logic for AppSearchFileEditorView.xaml
    /// </summary>
    public partial class AppSearchFileEditorView : UserControl
    {
        public AppSearchFileEditorView()
        {
            InitializeComponent();
        }
    }
}
