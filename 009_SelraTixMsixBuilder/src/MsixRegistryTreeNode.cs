/*
 * Holds the registry values of one key path in a tree node, and keeps them in a lowercase-name
 * index so that each add method fills both the base items and that index.
 */
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Package;

namespace SelraTix.Msix.Builder
{
    public class MsixRegistryTreeNode : BaseTreeNode<MsixRegistryTreeNode, Registry>
    {
        private readonly IDictionary<string, Registry> _indexedItems = new SafeKeyAccessDictionary<string, Registry>();

        public MsixRegistryTreeNode(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }

        public string SubKey
        {
            get
            {
                if (!Key.IsNotEmpty()) return null;

                // The text after the last backslash is used, so "HKCU\Software\Tool" gives "Tool".
                return Key.Split('\\').Last();
            }
        }

        public override void AddItem(Registry item)
        {
            base.AddItem(item);
            // A null name is stored under the empty key, and a later item with the same lowercased
            // name replaces the earlier one in the index.
            _indexedItems[item.Name?.ToLower() ?? string.Empty] = item;
        }

        public override void AddItems(IEnumerable<Registry> items)
        {
            base.AddItems(items);
            foreach (var entry in items)
                _indexedItems[entry.Name?.ToLower() ?? string.Empty] = entry;
        }

        public Registry FindRegValueByName(string name = null)
        {
            // The lookup name is normalized the same way as on add, so a null argument finds the
            // item added without a name.
            return _indexedItems[name?.ToLower() ?? string.Empty];
        }
    }
}
