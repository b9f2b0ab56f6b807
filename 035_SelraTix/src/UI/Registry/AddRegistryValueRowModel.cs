/*
 * Supplies the optional Value row of the add-registry grid, showing the value text without its
 * type prefix. On write, RegistryTreeViewItem.ValueWithoutPrefix puts back the prefix for the
 * current type.
 */
using SelraTix.Converters;
using SelraTix.Views;
using System.Windows.Controls;
using System.Windows.Data;

namespace SelraTix.UI.Registry
{
    public class AddRegistryValueRowModel : AddRegistryRowModel
    {
        private static readonly DataGridTextBoxColumn delegateColumn;

        static AddRegistryValueRowModel()
        {
            delegateColumn = new DataGridTextBoxColumn();
            delegateColumn.Binding = new Binding("Value")
            {
                Converter = new NullValueConverter()
            };
        }

        public AddRegistryValueRowModel(RegistryTreeViewItem registryTreeViewItem) : base(registryTreeViewItem)
        {
        }

        public override string Name => "Value";

        /// <summary>
        /// The only row that is not required, so an empty value is accepted.
        /// </summary>
        public override bool IsRequired => false;

        public override string Value
        {
            get
            {
                return RegistryTreeViewItem.ValueWithoutPrefix;
            }
            set
            {
                // Example: when the type is REG_DWORD, entering 42 stores #42 in the Value column.
                RegistryTreeViewItem.ValueWithoutPrefix = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public override DataGridColumn DataGridColumn => delegateColumn;
    }
}
