/*
 * Arranges imported registry items into a tree of keys. Every node is indexed by its full key
 * path, compared case-insensitively, so callers can walk the tree from RootNode or jump straight
 * to a key. Each item is attached to the node for its own key.
 */
using System.Collections.Generic;
using System.IO;
using SelraTix.Commons;

namespace SelraTix.Msix.Builder
{
    internal class MsixRegistryContext
    {
        private readonly IDictionary<string, MsixRegistryTreeNode> _indexedNodes;

        private readonly MsixRegistryTreeNode _rootNode;

        internal MsixRegistryContext(IEnumerable<SelraTix.Package.Registry> registryImportItems)
        {
            _indexedNodes = new Dictionary<string, MsixRegistryTreeNode>(System.StringComparer.OrdinalIgnoreCase);
            _rootNode = new MsixRegistryTreeNode(string.Empty);
            // For a key A\B\C, the nodes A, A\B and A\B\C are created or reused, and the item is
            // added to A\B\C. The unnamed root is not indexed.
            foreach (var import in registryImportItems)
            {
                var components = import.Key.Split("\\".ToCharArray());
                var key = string.Empty;
                var node = _rootNode;
                foreach (var component in components)
                {
                    if (key.IsNotEmpty())
                    {
                        key += "\\";
                    }

                    key += component;
                    if (!_indexedNodes.TryGetValue(key, out var child))
                    {
                        child = new MsixRegistryTreeNode(key);
                        node.AddChildNode(child);
                        _indexedNodes[key] = child;
                    }

                    node = child;
                }

                node.AddItem(import);
            }
        }

        internal MsixRegistryTreeNode RootNode => _rootNode;

        internal MsixRegistryTreeNode FindNode(string regKey)
        {
            // A null or empty key gives null, so the root cannot be reached through this lookup.
            if (regKey.IsNotEmpty())
            {
                return _indexedNodes.TryGetValue(regKey, out var result) ? result : null;
            }

            return null;
        }

        internal MsixRegistryTreeNode FindNode(MsixRegistryTreeNode parent, string subKey)
        {
            if (parent != null && subKey.IsNotEmpty())
            {
                // Path.Combine joins with a backslash on Windows, which matches the index keys
                // built in the constructor.
                return _indexedNodes.TryGetValue(Path.Combine(parent.Key, subKey), out var result) ? result : null;
            }

            return null;
        }
    }
}
