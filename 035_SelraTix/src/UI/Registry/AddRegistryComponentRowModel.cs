/*
 * Supplies the required Component row of the add-registry grid. Its Value reads and writes the
 * Component_ cell of the new registry row through RegistryTreeViewItem.ComponentMsiDataObject. It
 * also exposes that same cell object, so the shared editing column can bind to the object as well
 * as to its text.
 */
using System.Windows.Controls;
using System.Windows.Data;
using SelraTix.Converters;
using SelraTix.Database;
using SelraTix.Views;

namespace SelraTix.UI.Registry
{
    public class AddRegistryComponentRowModel : AddRegistryRowModel
    {
        /// <summary>
        /// Built once in the static constructor and returned by every instance, so a change to it
        /// affects every grid showing this row type.
        /// </summary>
        private static readonly DataGridMsiDataObjectEditingColumn delegateColumn;

        static AddRegistryComponentRowModel()
        {
            delegateColumn = new DataGridMsiDataObjectEditingColumn();
            delegateColumn.Binding = new Binding("Value")
            {
                Converter = new NullValueConverter()
            };
            // The path matches the MsiDataObject property below, which gives the editor the cell
            // object itself besides the converted Value text.
            delegateColumn.MsiDataObjectPath = new Binding("MsiDataObject");
        }

        public AddRegistryComponentRowModel(RegistryTreeViewItem registryTreeViewItem) : base(registryTreeViewItem)
        {
        }

        public override string Name => "Component";

        public override bool IsRequired => true;

        public override string Value
        {
            get
            {
                return RegistryTreeViewItem.ComponentMsiDataObject.ValueAsString();
            }
            set
            {
                RegistryTreeViewItem.ComponentMsiDataObject.Value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public override DataGridColumn DataGridColumn => delegateColumn;

        public MsiDataObject MsiDataObject => RegistryTreeViewItem.ComponentMsiDataObject;
    }
}
