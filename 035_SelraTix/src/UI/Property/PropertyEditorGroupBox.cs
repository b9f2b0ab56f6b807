/*
 * Code-behind for the property editor group box; after the XAML loads, it sets the data context to
 * the PropertyEditorViewModel found through DependencyManager.
 */
using SelraTix.Commons;
using System.Windows.Controls;

namespace SelraTix.UI.Property
{
    /// <summary>
    /// Interaction logic for PropertyEditorGroupBox.xaml
    /// </summary>
    public partial class PropertyEditorGroupBox : UserControl
    {
        public PropertyEditorGroupBox()
        {
            InitializeComponent();
            this.DataContext = DependencyManager.Find<PropertyEditorViewModel>();
        }
    }
}
