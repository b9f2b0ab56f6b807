/*
 * Displays the property editor grid and binds it to a PropertyEditorViewModel that
 * DependencyManager supplies when the control is constructed.
 */
using SelraTix.Commons;
using SelraTix.ViewModels;
using System.Windows.Controls;

namespace SelraTix.UI.Property
{
    /// <summary>
    /// Interaction logic for PropertyEditorDataGrid.xaml
    /// </summary>
    public partial class PropertyEditorDataGrid : UserControl
    {
        public PropertyEditorDataGrid()
        {
            InitializeComponent();
            // XAML bindings without an explicit source resolve against this view model.
            DataContext = DependencyManager.Find<PropertyEditorViewModel>();
        }
    }
}
