/*
 * Arranges flat registry items into a tree of key nodes and indexes every key path
 * case-insensitively. Nodes can then be found by full path, or by parent and subkey name. Each
 * node keeps its values plus a lookup of them by lower-cased name, with the default value under an
 * empty name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Msix.Package;
using System.IO;
using SelraTix.Commons;

namespace BriroVex.Msix
{
    class MsixRegistryContext
    {
        private readonly IDictionary<string, MsixRegistryTreeNode> indexedNodes = new Dictionary<string, MsixRegistryTreeNode>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// The root has an empty key and is not indexed, so FindNode(string) never returns it.
        /// </summary>
        private readonly MsixRegistryTreeNode rootNode = new MsixRegistryTreeNode(string.Empty);

        /// <summary>
        /// For key HKLM\Software\A, the nodes HKLM, HKLM\Software and HKLM\Software\A are reused or
        /// created, each linked under the previous one, and the item goes to the last. Items that
        /// share a prefix share its nodes.
        /// </summary>
        internal MsixRegistryContext(IEnumerable<MsixRegistryItem> registryImportItems)
        {
            foreach (var regItem in registryImportItems)
            {
                var subKeys = regItem.Key.Split("\\".ToCharArray());
                var currentPath = string.Empty;
                var parent = rootNode;
                foreach (var subKey in subKeys)
                {
                    if (currentPath.IsNotEmpty())
                        currentPath += @"\";
                    currentPath += subKey;
                    if (!indexedNodes.TryGetValue(currentPath, out var childNode))
                    {
                        childNode = new MsixRegistryTreeNode(currentPath);
                        parent.AddChildNode(childNode);
                        indexedNodes[currentPath] = childNode;
                    }

                    parent = childNode;
                }

                parent.AddItem(regItem);
            }
        }

        internal MsixRegistryTreeNode FindNode(string regKey)
        {
            if (regKey.IsNotEmpty())
            {
                return indexedNodes.TryGetValue(regKey, out var node) ? node : null;
            }

            return null;
        }

        internal MsixRegistryTreeNode FindNode(MsixRegistryTreeNode parent, string subKey)
        {
            if (parent != null && subKey.IsNotEmpty())
            {
                // With the root as parent, combining its empty key with the subkey yields the
                // subkey alone, so top-level keys are found too; otherwise the two are joined with
                // a backslash.
                var key = Path.Combine(parent.Key, subKey);
                return indexedNodes.TryGetValue(key, out var node) ? node : null;
            }

            return null;
        }

        internal MsixRegistryTreeNode RootNode => rootNode;
    }

    public class MsixRegistryTreeNode : BaseTreeNode<MsixRegistryTreeNode, MsixRegistryItem>
    {
        public MsixRegistryTreeNode(string key)
        {
            Key = key;
        }

        public override void AddItem(MsixRegistryItem item)
        {
            base.AddItem(item);
            // The index keeps the last item added under a name, and a null name is stored as the
            // empty string for the default value.
            IndexedItems[item.Name?.ToLower() ?? string.Empty] = item;
        }

        public override void AddItems(IEnumerable<MsixRegistryItem> items)
        {
            base.AddItems(items);
            foreach (var i in items)
                IndexedItems[i.Name?.ToLower() ?? string.Empty] = i;
        }

        public MsixRegistryItem FindRegValueByName(string name = null)
        {
            // A null name looks up the default value.
            return IndexedItems[name?.ToLower() ?? string.Empty];
        }

        private readonly IDictionary<string, MsixRegistryItem> IndexedItems = new SafeKeyAccessDictionary<string, MsixRegistryItem>();

        public string Key { get; private set; }

        /// <summary>
        /// Last segment of the key, or null for the root.
        /// </summary>
        public string SubKey => Key.IsNotEmpty()
            ? Key.Split('\\').Last()
            : null;
    }
}
