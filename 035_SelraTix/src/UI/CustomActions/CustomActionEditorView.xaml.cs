/*
 * Code-behind for a WPF UserControl. Its constructor only loads the XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.UI.CustomActions
{
    /// <summary>
    /// Interaction logic for CustomActionEditorView.xaml
    /// </summary>
    public partial class CustomActionEditorView : UserControl
    {
        public CustomActionEditorView()
        {
            InitializeComponent();
        }
    }
}
