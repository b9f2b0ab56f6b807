/*
 * Exposes the component of a registry tree item as one row of an editable grid. The row reads and
 * writes the item's component data object. It also supplies a shared editing column, bound through
 * a converter to the row's Value and MsiDataObject properties.
 */
using SelraTix.Converters;
using SelraTix.Database;
using SelraTix.Views;
using System.Windows.Controls;
using System.Windows.Data;

namespace SelraTix.Models
{
    public class AddRegistryComponentRowModel : AddRegistryRowModel
    {
        /// <summary>
        /// Created once per class and returned by every instance, so one column object serves all
        /// component rows.
        /// </summary>
        static readonly DataGridMsiDataObjectEditingColumn delegateColumn;

        static AddRegistryComponentRowModel()
        {
            delegateColumn = new DataGridMsiDataObjectEditingColumn();
            // Relative binding paths resolve against each row, so "Value" and "MsiDataObject" must
            // keep matching the property names below.
            delegateColumn.Binding = new Binding("Value") { Converter = new NullValueConverter() };
            delegateColumn.MsiDataObjectPath = new Binding("MsiDataObject");
        }

        public AddRegistryComponentRowModel(RegistryTreeViewItem registryTreeViewItem) : base(registryTreeViewItem) {}

        public override string Name
        {
            get { return "Component"; }
        }

        public override string Value
        {
            get { return RegistryTreeViewItem.ComponentMsiDataObject.ValueAsString(); }
            set
            {
                RegistryTreeViewItem.ComponentMsiDataObject.Value = value;
                OnPropertyChanged("Value");
            }
        }

        public override DataGridColumn DataGridColumn
        {
            get
            {
                return delegateColumn;
            }
        }

        public MsiDataObject MsiDataObject
        {
            get { return RegistryTreeViewItem.ComponentMsiDataObject; }
        }
    }
}
