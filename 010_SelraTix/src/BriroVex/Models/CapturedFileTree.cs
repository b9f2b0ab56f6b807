namespace BriroVex.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SelraTix.Services;

    /// <summary>
    /// The captured files as a folder tree by their path in the package, where the user excludes what
    /// the package should not carry.
    /// </summary>
    public class CapturedFileTree
    {
        private readonly List<CapturedDirectory> _roots = new List<CapturedDirectory>();

        public CapturedFileTree(IEnumerable<PathReference> files)
        {
            var directories = new Dictionary<string, CapturedDirectory>(StringComparer.OrdinalIgnoreCase);
            foreach (var file in files)
            {
                var separator = file.PathInPackage.LastIndexOf('\\');
                var directory = GetDirectory(directories, separator < 0 ? string.Empty : file.PathInPackage.Substring(0, separator));
                directory.AddItem(new CapturedFile(directory, file.PathOnDisk, file.PathInPackage));
            }
        }

        public IReadOnlyCollection<CapturedDirectory> Roots => _roots.AsReadOnly();

        /// <summary>
        /// The files that are neither excluded themselves nor inside an excluded folder.
        /// </summary>
        public IEnumerable<CapturedFile> IncludedPaths =>
            _roots.SelectMany(root => root.GetFlat())
                .Where(directory => !IsExcluded(directory))
                .SelectMany(directory => directory.Items.Where(file => !file.IsExcluded))
                .ToList();

        private static bool IsExcluded(CapturedDirectory directory)
        {
            for (var node = directory; node != null; node = node.Parent)
            {
                if (node.IsExcluded)
                {
                    return true;
                }
            }

            return false;
        }

        private CapturedDirectory GetDirectory(IDictionary<string, CapturedDirectory> directories, string path)
        {
            if (directories.TryGetValue(path, out var directory))
            {
                return directory;
            }

            // Package paths are Windows paths (C:\Program Files\App): a drive is a root.
            var separator = path.LastIndexOf('\\');
            directory = new CapturedDirectory(separator < 0 ? path : path.Substring(separator + 1));
            if (separator < 0)
            {
                directory.IsRoot = true;
                _roots.Add(directory);
            }
            else
            {
                GetDirectory(directories, path.Substring(0, separator)).AddChildNode(directory);
            }

            directories[path] = directory;
            return directory;
        }
    }
}
