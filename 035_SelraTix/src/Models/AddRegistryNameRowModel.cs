/*
 * Presents the name of a registry tree item as an editable text row. Edits pass straight to the
 * item, and a change notice is raised for the Value binding.
 */
using SelraTix.Converters;
using SelraTix.Views;
using System.Windows.Controls;
using System.Windows.Data;

namespace SelraTix.Models
{
    public class AddRegistryNameRowModel : AddRegistryRowModel
    {
        static readonly DataGridTextBoxColumn delegateColumn;

        static AddRegistryNameRowModel()
        {
            // Shared by all name rows; the binding path must stay equal to the Value property
            // name.
            delegateColumn = new DataGridTextBoxColumn();
            delegateColumn.Binding = new Binding("Value") { Converter = new NullValueConverter() };
        }

        public AddRegistryNameRowModel(RegistryTreeViewItem registryTreeViewItem) : base(registryTreeViewItem) { }

        public override string Name
        {
            get { return "Name"; }
        }

        public override string Value
        {
            get { return RegistryTreeViewItem.Name; }
            set
            {
                RegistryTreeViewItem.Name = value;
                // Raised after the item is updated so the bound cell rereads the new name.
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
