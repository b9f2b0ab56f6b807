/*
 * Serves as the base for the rows of the add-registry grid. Each subclass gives a label, a
 * required flag, a grid column and a Value that reads and writes one part of the
 * RegistryTreeViewItem passed to the constructor.
 */
using SelraTix.Presentation;
using System.Windows.Controls;

namespace SelraTix.UI.Registry
{
    public abstract class AddRegistryRowModel : NotifyPropertyChangedSupport
    {
        public AddRegistryRowModel(RegistryTreeViewItem registryTreeViewItem)
        {
            RegistryTreeViewItem = registryTreeViewItem;
        }

        public abstract string Name { get; }

        public abstract string Value { get; set; }

        public abstract DataGridColumn DataGridColumn { get; }

        public abstract bool IsRequired { get; }

        public RegistryTreeViewItem RegistryTreeViewItem { get; }
    }
}
