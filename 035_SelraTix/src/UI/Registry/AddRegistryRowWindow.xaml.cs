using System.Windows.Data;

namespace SelraTix.UI.Registry
{
    /// <summary>
    /// Window of AddRegistryRowViewModel: the name, type, value and component of a new registry value.
    /// </summary>
    public partial class AddRegistryRowWindow
    {
        public AddRegistryRowWindow()
        {
            InitializeComponent();
            // Each row edits its value with the column its row model gives.
            ValueColumn.Delegate = new Binding(nameof(AddRegistryRowModel.DataGridColumn));
        }
    }
}
