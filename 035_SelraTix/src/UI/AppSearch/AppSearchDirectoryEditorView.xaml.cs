/*
 * Code-behind for a WPF user control defined entirely in XAML; construction just loads the markup
 * through InitializeComponent.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.UI.AppSearch
{
    /// <summary>
    /// Interaction logic for AppSearchDirectoryEditorView.xaml
    /// </summary>
    public partial class AppSearchDirectoryEditorView : UserControl
    {
        public AppSearchDirectoryEditorView()
        {
            InitializeComponent();
        }
    }
}
