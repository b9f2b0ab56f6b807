/*
 * Supplies the required Type row of the add-registry grid as a combo box listing the five
 * supported value types. Choosing one goes through RegistryTreeViewItem.Type, which rewrites the
 * prefix stored in the row's Value column to match the choice.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using SelraTix.Converters;
using SelraTix.Views;

namespace SelraTix.UI.Registry
{
    public class AddRegistryTypeRowModel : AddRegistryRowModel
    {
        private static readonly Views.DataGridComboBoxColumn delegateColumn;

        static AddRegistryTypeRowModel()
        {
            delegateColumn = new Views.DataGridComboBoxColumn();
            delegateColumn.Binding = new Binding("Value")
            {
                Converter = new NullValueConverter()
            };
            // Binds to SupportingTypes below, so the choices come from
            // RegistryTreeViewItem.SupportedTypesList.
            delegateColumn.ItemsSource = new Binding("SupportingTypes");
        }

        public AddRegistryTypeRowModel(RegistryTreeViewItem registryTreeViewItem) : base(registryTreeViewItem)
        {
        }

        public override string Name => "Type";

        public override bool IsRequired => true;

        public override string Value
        {
            get
            {
                // Derived from the stored Value text on each read rather than kept in a field.
                return RegistryTreeViewItem.Type;
            }
            set
            {
                RegistryTreeViewItem.Type = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public override DataGridColumn DataGridColumn => delegateColumn;

        public IEnumerable<string> SupportingTypes => RegistryTreeViewItem.SupportedTypesList;
    }
}
