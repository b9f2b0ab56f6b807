/*
 * Presents a registry tree item's value, without its prefix, as an editable text row. Edits go to
 * the item's ValueWithoutPrefix and raise a change notice for Value.
 */
using SelraTix.Converters;
using SelraTix.Views;
using System.Windows.Controls;
using System.Windows.Data;

namespace SelraTix.Models
{
    public class AddRegistryValueRowModel : AddRegistryRowModel
    {
        /// <summary>
        /// One column for all value rows, bound through the converter to each row's Value.
        /// </summary>
        static readonly DataGridTextBoxColumn delegateColumn;

        static AddRegistryValueRowModel()
        {
            delegateColumn = new DataGridTextBoxColumn();
            delegateColumn.Binding = new Binding("Value") { Converter = new NullValueConverter() };
        }
        
        public AddRegistryValueRowModel(RegistryTreeViewItem registryTreeViewItem) : base(registryTreeViewItem) {}

        public override string Name
        {
            get { return "Value"; }
        }

        public override string Value
        {
            get { 
                return RegistryTreeViewItem.ValueWithoutPrefix; 
            }
            set
            {
                RegistryTreeViewItem.ValueWithoutPrefix = value;
                // Raised after the item is updated so the bound cell reads the value back from the
                // item.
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
    }
}
