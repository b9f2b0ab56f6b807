/*
 * Holds one registry key path in the import tree together with its values, also indexed by
 * lowercased value name so that a value can be found without regard to case.
 */
using SelraTix.Commons;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Msi.Builder
{
    public class RegistryImportTreeNode : BaseTreeNode<RegistryImportTreeNode, RegistryImportItem>
    {
        private readonly IDictionary<string, RegistryImportItem> _indexedItems = new SafeKeyAccessDictionary<string, RegistryImportItem>();

        public RegistryImportTreeNode(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }

        /// <summary>
        /// The last backslash-separated segment of the full path, for example App for
        /// HKEY_LOCAL_MACHINE\SOFTWARE\App; the root node, whose key is empty, gives null.
        /// </summary>
        public string SubKey
        {
            get
            {
                if (Key.IsEmpty())
                {
                    return null;
                }

                return Key.Split('\\').Last();
            }
        }

        public override void AddItem(RegistryImportItem item)
        {
            base.AddItem(item);
            // A null name, the key's default value, is indexed under the empty string. A later
            // value with the same name replaces the earlier one in the index, while both stay in
            // the base item list.
            _indexedItems[item.Name == null? string.Empty : item.Name.ToLower()] = item;
        }

        public override void AddItems(IEnumerable<RegistryImportItem> items)
        {
            base.AddItems(items);
            foreach (var item in items)
            {
                _indexedItems[item.Name == null ? string.Empty : item.Name.ToLower()] = item;
            }
        }

        /// <summary>
        /// Called without a name, it finds the default value.
        /// </summary>
        public RegistryImportItem FindRegValueByName(string name = null)
        {
            return _indexedItems[name==null? string.Empty : name.ToLower()];
        }

    }
}
