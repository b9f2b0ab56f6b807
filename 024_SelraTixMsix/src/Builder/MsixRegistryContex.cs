/*
 * Turns a flat list of registry items into a tree of keys. Each key path is split on backslashes,
 * every prefix gets exactly one node, and each item hangs on the node for its full key. Nodes are
 * also indexed by full key path, ignoring case, so FindNode can jump straight to any key without
 * walking the tree. Each node in turn indexes its values by lower-cased name for
 * FindRegValueByName.
 */
using System;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using System.Collections.Generic;
using SelraTix.Msix.Package;


namespace SelraTix.Msix.Builder
{
    internal class MsixRegistryContext
    {
        private readonly IDictionary<string, MsixRegistryTreeNode> _indexedNodes;
        private readonly MsixRegistryTreeNode _rootNode;

        internal MsixRegistryContext(IEnumerable<MsixRegistryItem> registryImportItems)
        {
            _indexedNodes = new Dictionary<string, MsixRegistryTreeNode>(StringComparer.OrdinalIgnoreCase);
            _rootNode = new MsixRegistryTreeNode(string.Empty);


            foreach (var registryItem in registryImportItems)
            {
                // For "HKLM\Software\App" the loop visits "HKLM", "HKLM\Software" and
                // "HKLM\Software\App", creating any missing node as a child of the previous one; a
                // later item under "HKLM\Software\Other" reuses the first two.
                var keyParts = registryItem.Key.Split("\\".ToCharArray());
                var currentKey = string.Empty;
                var currentNode = _rootNode;


                foreach (var keyPart in keyParts)
                {
                    if (currentKey.IsNotEmpty())
                        currentKey += "\\";

                    currentKey += keyPart;

                    // The index ignores case, so a key spelled with different casing joins the
                    // existing node, which keeps the first spelling.
                    if (!_indexedNodes.TryGetValue(currentKey, out MsixRegistryTreeNode currentChild))
                    {
                        currentChild = new MsixRegistryTreeNode(currentKey);
                        currentNode.AddChildNode(currentChild);
                        _indexedNodes[currentKey] = currentChild;
                    }
                    currentNode = currentChild;
                }

                currentNode.AddItem(registryItem);
            }
        }


        internal MsixRegistryTreeNode RootNode 
        { 
            get => _rootNode; 
        }


        /// <summary>
        /// The root node has an empty key and is never indexed, so it is reached only through
        /// RootNode.
        /// </summary>
        internal MsixRegistryTreeNode FindNode(string regKey) => 
            regKey.IsNotEmpty() ? (_indexedNodes.TryGetValue(regKey, out MsixRegistryTreeNode node) ? node : null) : null;


        /// <summary>
        /// Path.Combine joins with the directory separator, which on Windows is the same backslash
        /// the index keys use: "HKLM\Software" and "App" give "HKLM\Software\App".
        /// </summary>
        internal MsixRegistryTreeNode FindNode(MsixRegistryTreeNode parent, string subKey) => 
            parent != null && subKey.IsNotEmpty() ? (_indexedNodes.TryGetValue(Path.Combine(parent.Key, subKey), out MsixRegistryTreeNode node) ? node : null) : null;
    }

    public class MsixRegistryTreeNode : BaseTreeNode<MsixRegistryTreeNode, MsixRegistryItem>
    {
        private readonly IDictionary<string, MsixRegistryItem> _indexedItems = new SafeKeyAccessDictionary<string, MsixRegistryItem>();

        public MsixRegistryTreeNode(string key)
        {
            Key = key;
        }


        public string Key { get; private set; }
        public string SubKey 
        {
            // Last backslash-separated segment of Key, or null for the root's empty key.
            get => Key.IsNotEmpty() ? Key.Split('\\').Last() : null;
        }


        public override void AddItem(MsixRegistryItem item)
        {
            base.AddItem(item);
            // Values are indexed by lower-cased name, with a null name stored under the empty
            // string; a second value with the same name replaces the first in this index.
            _indexedItems[item.Name == null? string.Empty: item.Name.ToLower()] = item;
        }

        public override void AddItems(IEnumerable<MsixRegistryItem> items)
        {
            base.AddItems(items);
            foreach (var item in items)
            {
                _indexedItems[item.Name == null ? string.Empty : item.Name.ToLower()] = item; 
            }
        }

        /// <summary>
        /// Called with no argument, it looks up the value stored with a null or empty name.
        /// </summary>
        public MsixRegistryItem FindRegValueByName(string name = null) => 
            _indexedItems[name == null? string.Empty : name.ToLower()];
    }
}
