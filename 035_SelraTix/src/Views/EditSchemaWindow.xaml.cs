/*
 * Code-behind for a MahApps Metro window that only loads its XAML content.
 */
using MahApps.Metro.Controls;

namespace SelraTix.Views
{
    public partial class EditSchemaWindow : MetroWindow
    {
        public EditSchemaWindow()
        {
            InitializeComponent();
        }
    }
}
