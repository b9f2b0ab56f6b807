/*
 * Represents a registry key node in the editor tree that holds RegistryTreeViewItem rows. Key
 * paths are built by walking up the tree with WalkTreeUpWithAction and joining the DisplayValue
 * texts of the visited nodes. RefreshItems uses the same walk to re-announce Items and the count
 * label on each visited node after the items change. The editing and permission flags are plain
 * notifying properties.
 */
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.UI.Common;
using System.Linq;

namespace SelraTix.UI.Registry
{
    public class RegistryTreeViewNode : TreeViewNode<RegistryTreeViewItem>
    {
        private bool _isEditing;
        private string _tempEditedValue;
        private bool _isPermissionsApplied;

        public bool IsEditing
        {
            get
            {
                return _isEditing;
            }
            set
            {
                SetProperty(ref _isEditing, value);
            }
        }

        public bool IsPermissionsApplied
        {
            get => _isPermissionsApplied;

            set => SetProperty(ref _isPermissionsApplied, value);
        }

        public bool IsRemoveRegistry
        {
            // A node counts as a removal when any of its items is a RemoveRegistry row named -.
            get => Items.FirstOrDefault(x => x.IsRemoveRegistry && "-".Equals(x.Name)) != null;
        }

        public string TempEditedValue
        {
            get
            {
                return _tempEditedValue;
            }
            set
            {
                SetProperty(ref _tempEditedValue, value);
            }
        }

        public string DisplayValueWithRegCount
        {
            get
            {
                // Example: a node shown as Software with a count of 3 reads Software [3].
                return DisplayValue + " [" + ItemCountInNodeAndChildren + "]";
            }
        }

        public string RegistryRoot
        {
            get
            {
                string root = string.Empty;
                // Stays an empty string unless the walk visits a node marked IsRoot; in that case
                // that node's DisplayValue is kept.
                WalkTreeUpWithAction(node =>
                {
                    if (node.IsRoot)
                    {
                        root = node.DisplayValue;
                    }
                });
                return root;
            }
        }

        public string RegistryKey
        {
            get
            {
                if (IsRoot)
                    return DisplayValue;
                else
                {
                    string key = string.Empty;
                    WalkTreeUpWithAction(x =>
                    {
                        // Each visited name is prepended, so a walk from App through Software to
                        // HKCU gives HKCU\Software\App. The trim removes the trailing backslash
                        // left after the first step.
                        key = x.DisplayValue + "\\" + key;
                        key = key.TrimEnd('\\');
                    });
                    return key;
                }
            }
        }

        public string RegistryKeyNoRoot
        {
            get
            {
                string key = string.Empty;
                WalkTreeUpWithAction(x =>
                {
                    if (!x.IsRoot)
                    {
                        // Uses the same prepending but skips the root and does no trimming, so the
                        // same walk gives Software\App\ with a trailing backslash.
                        key = x.DisplayValue + "\\" + key;
                    }
                });
                return key;
            }
        }

        public override string OrderItemsBy(RegistryTreeViewItem item)
        {
            // Gives each item's Name as its ordering key.
            return item.Name;
        }

        public override bool IsItemsSorted()
        {
            return true;
        }

        public void RefreshChildren()
        {
            OnPropertyChanged("Children");
        }

        public void RefreshItems()
        {
            RefreshItems(true);
        }

        private void RefreshItems(bool tree = true)
        {
            if (tree)
            {
                // Each visited node runs the false branch, which only raises notices and does not
                // walk again, so the walk never recurses.
                WalkTreeUpWithAction(node => (node as RegistryTreeViewNode).RefreshItems(false));
            }
            else
            {
                // Re-announces the count label and the item list shown for this node.
                OnPropertyChanged("DisplayValueWithRegCount");
                OnPropertyChanged("Items");
            }
        }
    }
}
