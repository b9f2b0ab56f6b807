/*
 * Builds an in-memory tree of directory nodes and files from path references. The constructor
 * creates a root node for each fixed, ready drive whose root equals the system directory's root.
 * It then routes each reference to AddDirectory or AddFile, logging IO and access errors and
 * collecting them in Errors without stopping the loop. The two case-insensitive indexes are shared
 * by both Add methods, so a directory created for one file is reused for later ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelraTix.Commons;

namespace SelraTix.Services {
    /// <summary>
    /// FileName is taken from the package path, not the disk path.
    /// </summary>
    internal class FileItem {

        internal FileItem(PathReference pathReference, long size, FileAttributes attributes) {
            Path = pathReference;
            FileName = System.IO.Path.GetFileName(pathReference.PathInPackage);
            Size = size;
            Attributes = attributes;
        }

        internal PathReference Path { get; }
        internal string FileName { get; }
        internal long Size { get; }
        internal FileAttributes Attributes { get; }
    }

    internal class FileImportTree {

        /// <summary>
        /// Keys are package paths without trailing backslashes; a null result from the indexer is
        /// treated as "not yet indexed".
        /// </summary>
        private readonly IDictionary<string, DirectoryNode> _indexedNodes;
        private readonly IDictionary<string, FileItem> _indexedFiles;

        private readonly IList<DirectoryNode> _roots;
        private readonly IList<FileImportError> _errors;

        internal FileImportTree(IEnumerable<PathReference> pathReferences) {
            _indexedNodes = new SafeKeyAccessDictionary<string, DirectoryNode>(StringComparer.OrdinalIgnoreCase);
            _indexedFiles = new SafeKeyAccessDictionary<string, FileItem>(StringComparer.OrdinalIgnoreCase);
            _roots = new List<DirectoryNode>();
            _errors = new List<FileImportError>();

            // adding only the system drive, as some drives which are not ready can fail while trying to get access 
            // (network drives don't have to be available all the time); outside Windows the system drive is "/"
            var fixedDrives = DriveInfo.GetDrives().Where(driveInfo => driveInfo.DriveType == DriveType.Fixed)
                .Where(driveInfo => Path.GetPathRoot(OperatingSystem.IsWindows() ? Environment.SystemDirectory : "/") == driveInfo.Name && driveInfo.IsReady);
            foreach (var driveInfo in fixedDrives) {
                var rootNode = new DirectoryNode(new PathReference(driveInfo.RootDirectory.FullName));
                _roots.Add(rootNode);
                // Roots are keyed with backslashes trimmed, so "C:\" becomes "C:", which is the
                // parent part AddDirectory computes for first-level folders.
                _indexedNodes[driveInfo.RootDirectory.FullName.Trim('\\')] = rootNode;
            }

            foreach (var path in pathReferences) {
                try {
                    // An empty disk path is treated as a directory that exists only in the
                    // package. A missing path makes File.GetAttributes throw an IOException
                    // subtype, which lands in Errors.
                    if (path.PathOnDisk.IsEmpty() || (File.GetAttributes(path.PathOnDisk).HasFlag(FileAttributes.Directory) && Directory.Exists(path.PathOnDisk))) {
                        AddDirectory(path);
                    } else if (path.PathOnDisk.IsNotEmpty() && File.Exists(path.PathOnDisk)) {
                        AddFile(path);
                    }
                } catch (Exception exc) when (exc is IOException || exc is UnauthorizedAccessException) {
                    Logger.Error("Failed to access file due to :" + exc.Message);
                    _errors.Add(new FileImportError(exc.Message, path.PathOnDisk));
                }
            }
        }

        internal IReadOnlyCollection<DirectoryNode> Roots => _roots.AsReadOnly();
        internal IReadOnlyCollection<FileImportError> Errors => _errors.AsReadOnly();
        internal bool IsPublicFolderModified { get; private set; }

        /// <summary>
        /// Creates missing nodes top-down so each one attaches to an already indexed parent. A
        /// folder whose parent is not indexed is skipped, and so is everything below it.
        /// </summary>
        private void AddDirectory(PathReference pathReference) {
            var pathsInPackage = new List<string>();
            var path = pathReference.PathInPackage;
            while (path.IsNotEmpty()) {
                pathsInPackage.Add(path);
                path = Path.GetDirectoryName(path);
            }
            // Example: "C:\a\b" collects "C:\a\b", "C:\a" and "C:\"; reversing gives the
            // parent-first order the loop needs.
            pathsInPackage.Reverse();

            foreach (var pathInPackage in pathsInPackage) {
                var trimmedPathInPackage = pathInPackage.TrimEnd('\\');

                var parentPart = Path.GetDirectoryName(trimmedPathInPackage)?.TrimEnd('\\');
                // Drive roots have no parent part and are skipped here; their nodes come only from
                // the constructor.
                if (string.IsNullOrEmpty(parentPart)) {
                    continue;
                }

                var dirNode = _indexedNodes[trimmedPathInPackage];
                if (dirNode == null) {
                    var parentNode = _indexedNodes[parentPart];
                    if (parentNode != null) {
                        // The node stores the package path as its disk path too, even for the
                        // directory that was requested.
                        dirNode = new DirectoryNode(new PathReference(trimmedPathInPackage, trimmedPathInPackage));
                        _indexedNodes[trimmedPathInPackage] = dirNode;
                        parentNode.AddChildNode(dirNode);

                        if (!IsPublicFolderModified && trimmedPathInPackage.StartsWith(@"C:\users\public", StringComparison.OrdinalIgnoreCase)
                            && !trimmedPathInPackage.Equals(@"C:\users\public", StringComparison.OrdinalIgnoreCase)) {
                            IsPublicFolderModified = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A file already indexed by package path is ignored. If its parent still cannot be indexed
        /// after AddDirectory, the file is dropped without an error.
        /// </summary>
        private void AddFile(PathReference path) {
            var addedFile = _indexedFiles[path.PathInPackage];
            if (addedFile != null) {
                return;
            }
            var fileInfo = new FileInfo(path.PathOnDisk);
            addedFile = new FileItem(path, fileInfo.Length, fileInfo.Attributes);
            var parentPart = Path.GetDirectoryName(path.PathInPackage)?.TrimEnd('\\');
            if (string.IsNullOrEmpty(parentPart)) {
                return;
            }
            var parentNode = _indexedNodes[parentPart];
            if (parentNode == null) {
                AddDirectory(new PathReference(parentPart));
                parentNode = _indexedNodes[parentPart];
            }
            if (parentNode == null) {
                return;
            }

            parentNode.AddItem(addedFile);
            // Indexing only after attaching means a dropped file is not recorded as added.
            _indexedFiles[path.PathInPackage] = addedFile;
            
            if (!IsPublicFolderModified && path.PathInPackage.StartsWith(@"C:\users\public", StringComparison.OrdinalIgnoreCase)) {
                IsPublicFolderModified = true;
            }
        }
    }

    /// <summary>
    /// The one-argument constructor uses one string as both the disk path and the package path.
    /// </summary>
    public class PathReference {
        public PathReference(string path) {
            PathOnDisk = path;
            PathInPackage = path;
        }

        public PathReference(string pathOnDisk, string pathInPackage) {
            PathOnDisk = pathOnDisk;
            PathInPackage = pathInPackage;
        }

        public string PathOnDisk { get; }
        public string PathInPackage { get; }
    }
}
