/*
 * Supplies the required Name row of the add-registry grid, editing the Name column of the new
 * registry row through RegistryTreeViewItem with a text-box column.
 */
using SelraTix.Converters;
using SelraTix.Views;
using System.Windows.Controls;
using System.Windows.Data;

namespace SelraTix.UI.Registry
{
    public class AddRegistryNameRowModel : AddRegistryRowModel
    {
        /// <summary>
        /// A single text-box column, created in the static constructor and shared by every instance
        /// of this row type.
        /// </summary>
        private static readonly DataGridTextBoxColumn delegateColumn;

        static AddRegistryNameRowModel()
        {
            delegateColumn = new DataGridTextBoxColumn();
            delegateColumn.Binding = new Binding("Value")
            {
                Converter = new NullValueConverter()
            };
        }

        public AddRegistryNameRowModel(RegistryTreeViewItem registryTreeViewItem) : base(registryTreeViewItem)
        {
        }

        public override string Name => "Name";

        public override bool IsRequired => true;

        public override string Value
        {
            get
            {
                return RegistryTreeViewItem.Name;
            }
            set
            {
                // Writes straight to the Name cell; the item raises its own notice for Name, and
                // this row raises one for Value.
                RegistryTreeViewItem.Name = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public override DataGridColumn DataGridColumn => delegateColumn;
    }
}
