/*
 * Presents the type of a registry tree item as a combo box row. The choices come from the item's
 * supported type list, and the selected entry is written back to the item.
 */
using SelraTix.Converters;
using SelraTix.Views;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;

namespace SelraTix.Models
{
    public class AddRegistryTypeRowModel : AddRegistryRowModel
    {
        static readonly Views.DataGridComboBoxColumn delegateColumn;

        static AddRegistryTypeRowModel()
        {
            delegateColumn = new Views.DataGridComboBoxColumn();
            delegateColumn.Binding = new Binding("Value") { Converter = new NullValueConverter() };
            // Resolved against each row instance, so every type row offers its own item's choices
            // through SupportingTypes even though the column is shared.
            delegateColumn.ItemsSource = new Binding("SupportingTypes");
        }
        
        public AddRegistryTypeRowModel(RegistryTreeViewItem registryTreeViewItem) : base(registryTreeViewItem) {}

        public override string Name
        {
            get { return "Type"; }
        }

        public override string Value
        {
            get { 
                return RegistryTreeViewItem.Type; 
            }
            set
            {
                RegistryTreeViewItem.Type = value;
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

        /// <summary>
        /// Binding target for the combo box items; renaming it breaks the ItemsSource path set
        /// above.
        /// </summary>
        public IEnumerable<string> SupportingTypes
        {
            get
            {
                return RegistryTreeViewItem.SupportedTypesList;
            }
        }
    }
}
