namespace BriroVex.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SelraTix.Msi.Builder;

    /// <summary>
    /// The captured registry values as a key tree, where the user excludes what the package should not
    /// carry.
    /// </summary>
    public class CapturedRegistryTree
    {
        private readonly List<CapturedRegistry> _roots = new List<CapturedRegistry>();

        public CapturedRegistryTree(IEnumerable<RegistryImportItem> registries)
        {
            var keys = new Dictionary<string, CapturedRegistry>(StringComparer.OrdinalIgnoreCase);
            foreach (var registry in registries)
            {
                var key = GetKey(keys, registry.Key);
                key.AddItem(new CapturedRegistryValue(key, registry));
            }
        }

        public IReadOnlyCollection<CapturedRegistry> Roots => _roots.AsReadOnly();

        /// <summary>
        /// The values that are neither excluded themselves nor under an excluded key.
        /// </summary>
        public IEnumerable<RegistryImportItem> IncludedRegistries =>
            _roots.SelectMany(root => root.GetFlat())
                .Where(key => !IsExcluded(key))
                .SelectMany(key => key.Items.Where(value => !value.IsExcluded).Select(value => value.Registry))
                .ToList();

        private static bool IsExcluded(CapturedRegistry key)
        {
            for (var node = key; node != null; node = node.Parent)
            {
                if (node.IsExcluded)
                {
                    return true;
                }
            }

            return false;
        }

        private CapturedRegistry GetKey(IDictionary<string, CapturedRegistry> keys, string path)
        {
            if (keys.TryGetValue(path, out var key))
            {
                return key;
            }

            var separator = path.LastIndexOf('\\');
            key = new CapturedRegistry(separator < 0 ? path : path.Substring(separator + 1));
            if (separator < 0)
            {
                key.IsRoot = true;
                _roots.Add(key);
            }
            else
            {
                GetKey(keys, path.Substring(0, separator)).AddChildNode(key);
            }

            keys[path] = key;
            return key;
        }
    }
}
