/*
 * Builds an in-memory tree of install directories from a package's file-system entries, shortcuts,
 * URL shortcuts and INI files, with every path compared case-insensitively. All the work happens
 * in the constructor. It classifies each entry as a directory or a file and hangs each file under
 * its parent node. AddDirectory creates any missing ancestor folders on demand, so every file, INI
 * file and shortcut has a node to attach to. Three dictionaries index nodes, files and INI files
 * by target path, so a repeated path is reused or merged rather than duplicated. An IO failure on
 * one entry is collected in Errors instead of stopping the build.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SelraTix.Commons;
using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
    internal class FileImportTree
    {
        /// <summary>
        /// Keys are target paths with trailing backslashes trimmed. The lookups below treat a null
        /// result as a missing key.
        /// </summary>
        private readonly IDictionary<string, DirectoryNode> _indexedNodes;
        private readonly IDictionary<string, FileItem> _indexedFiles;
        private readonly IDictionary<string, MsiIniFile> _indexedIniFiles;
        /// <summary>
        /// A node becomes a root only when its parent path is not indexed at the moment the node is
        /// created.
        /// </summary>
        private readonly IList<DirectoryNode> _roots;
        private readonly IList<FileImportError> _errors;

        internal FileImportTree(MsiPackage package, FileImportSettings settings)
        {
            _indexedNodes = new SafeKeyAccessDictionary<string, DirectoryNode>(System.StringComparer.OrdinalIgnoreCase);
            _indexedFiles = new SafeKeyAccessDictionary<string, FileItem>(System.StringComparer.OrdinalIgnoreCase);
            _indexedIniFiles = new SafeKeyAccessDictionary<string, MsiIniFile>(System.StringComparer.OrdinalIgnoreCase);
            _roots = new List<DirectoryNode>();
            _errors = new List<FileImportError>();

            foreach (FileSystemEntry fileSystemEntry in package.FileSystemEntries)
            {
                // File.GetAttributes throws when the source path does not exist, and that
                // IOException lands in the catch below. A missing source is therefore recorded as
                // an error and the entry is skipped.
                try
                {
                    //add as directory
                    if (string.IsNullOrEmpty(fileSystemEntry.SourcePath) || (File.GetAttributes(fileSystemEntry.SourcePath).HasFlag(FileAttributes.Directory) && Directory.Exists(fileSystemEntry.SourcePath)))
                    {
                        // An entry with no source path counts as a directory to create, built from
                        // its target path alone.
                        AddDirectory(fileSystemEntry);
                    }
                    //add as file
                    else if (fileSystemEntry.SourcePath.IsNotEmpty() && File.Exists(fileSystemEntry.SourcePath))
                    {
                        // With INI handling on, an .ini file is parsed into sections and also
                        // installed as an ordinary file. A read-only or unreadable .ini file gets
                        // only the plain file.
                        if (settings.HandleIniFiles && ".ini".Equals(Path.GetExtension(fileSystemEntry.SourcePath), System.StringComparison.OrdinalIgnoreCase))
                        {
                            AddIniFile(fileSystemEntry);
                            AddFile(fileSystemEntry);
                        }
                        else
                        {
                            AddFile(fileSystemEntry);
                        }

                        // Any file whose target lies under the public users folder marks the
                        // package, including a file placed directly in that folder. Directories
                        // only count when they lie strictly below it (see AddDirectory).
                        if(!IsPublicFolderModified && fileSystemEntry.TargetPath.StartsWith(WindowsFolders.UsersPublicFolder, System.StringComparison.OrdinalIgnoreCase))
                        {
                            IsPublicFolderModified = true;
                        }
                    }
                }
                catch (System.Exception e) when (e is IOException || e is System.UnauthorizedAccessException)
                {
                    //Access denied or other IO errors
                    _errors.Add(new FileImportError(e.Message, fileSystemEntry.SourcePath));
                }
            }

            //add shortcut folders to tree that are not a registered Directory or FileItem
            if(package.Shortcuts.IsNotEmpty())
            {
                foreach (Shortcut shortcut in package.Shortcuts)
                {
                    // Trailing backslashes are trimmed so the key matches the form AddDirectory
                    // uses for its index keys.
                    string shortcutFolder = shortcut.Location?.TrimEnd('\\');

                    // A shortcut with an empty location is skipped and the loop moves on to the
                    // next shortcut.
                    if (string.IsNullOrEmpty(shortcutFolder))
                        continue;

                    var node = _indexedNodes[shortcutFolder];
                    if (node == null)
                    {
                        // AddDirectory reads only TargetPath, so the location fills both fields.
                        // The node is looked up again because AddDirectory stores it only in the
                        // index.
                        AddDirectory(new FileSystemEntry { SourcePath = shortcut.Location, TargetPath = shortcut.Location });
                        node = _indexedNodes[shortcutFolder];
                    }
                    node.Shortcuts.Add(shortcut);
                }
            }

            // Package INI definitions come after the files read from disk. A definition with the
            // same target path as a parsed .ini is merged into it, and its values overwrite the
            // parsed ones.
            if (settings.HandleIniFiles && package.IniFiles.IsNotEmpty())
            {
                foreach (MsiIniFile iniFile in package.IniFiles)
                    AddIniFile(iniFile);
            }

            //add url shortcut folders to tree that are not a registered Directory or FileItem
            if(package.UrlShortcuts.IsNotEmpty())
            {
                foreach (UrlShortcut shortcut in package.UrlShortcuts)
                {
                    // URL shortcuts only make sure their folder exists in the tree; unlike normal
                    // shortcuts they are not attached to the node.
                    AddDirectory(new FileSystemEntry { SourcePath = shortcut.Location, TargetPath = shortcut.Location });
                }
            }
        }

        internal IReadOnlyCollection<DirectoryNode> Roots
        {
            get { return _roots.AsReadOnly(); }
        }

        internal IReadOnlyCollection<FileImportError> Errors
        {
            get { return _errors.AsReadOnly(); }
        }

        internal bool IsPublicFolderModified { get; private set;  }

        /// <summary>
        /// Ensures a node exists for the target path and for every ancestor. The loop collects the
        /// path and then each successive directory name until one is empty, leaf first. Reversing
        /// the list puts the outermost folder first, so each parent is already indexed when its
        /// child is looked up. Paths that already have a node are left untouched, so calling this
        /// twice for the same target is harmless.
        /// </summary>
        private void AddDirectory(FileSystemEntry fileSystemEntry)
        {
            var dirPaths = new List<string>();

            for (var path = fileSystemEntry.TargetPath; path.IsNotEmpty(); path = Path.GetDirectoryName(path))
                dirPaths.Add(path);

            dirPaths.Reverse();

            foreach (var path in dirPaths)
            {
                var normalizedPath = path.TrimEnd('\\');
                var normalizedParentPath = Path.GetDirectoryName(normalizedPath)?.TrimEnd('\\');

                var directoryNode = _indexedNodes[normalizedPath];
                if (directoryNode == null)
                {
                    var parentNode = normalizedParentPath == null ? null : _indexedNodes[normalizedParentPath];
                    if (parentNode != null)
                    {
                        directoryNode = new DirectoryNode(new FileSystemEntry { SourcePath = normalizedPath, TargetPath = normalizedPath });
                        parentNode.AddChildNode(directoryNode);
                    }
                    else
                    {
                        // A top-level node keeps the path as walked, trailing backslash included,
                        // while its index key below is trimmed.
                        directoryNode = new DirectoryNode(new FileSystemEntry { SourcePath = path, TargetPath = path });
                        _roots.Add(directoryNode);
                    }

                    _indexedNodes[normalizedPath] = directoryNode;

                    // Only newly created directories are checked, and the public folder itself
                    // does not count, only folders beneath it.
                    if(!IsPublicFolderModified && normalizedPath.StartsWith(WindowsFolders.UsersPublicFolder, System.StringComparison.OrdinalIgnoreCase) && !normalizedPath.Equals(WindowsFolders.UsersPublicFolder, System.StringComparison.OrdinalIgnoreCase))
                    {
                        IsPublicFolderModified = true;
                    }
                }
            }
        }

        /// <summary>
        /// Adds one file under its parent node, keyed by its untrimmed target path, so a repeated
        /// target is added only once. FileInfo.Length throws FileNotFoundException if the source is
        /// gone, and the constructor's catch records that as an error.
        /// </summary>
        private void AddFile(FileSystemEntry path)
        {
            var fileItem = _indexedFiles[path.TargetPath];
            if (fileItem != null)
                return; //existing paths will be removed via normal file processing of child files

            //get file size and attributes
            var fileInfo = new FileInfo(path.SourcePath);

            //create FileItem
            fileItem = new FileItem(path, fileInfo.Length, fileInfo.Attributes);

            //add file to relevant folder
            var normalizedDirectoryPath = Path.GetDirectoryName(path.TargetPath)?.TrimEnd('\\');
            if (string.IsNullOrEmpty(normalizedDirectoryPath))
                return; //should never happen

            var parentNode = _indexedNodes[normalizedDirectoryPath];
            if (parentNode == null)
            {
                // A file whose folder was never listed as an entry of its own still gets that
                // folder, along with any missing ancestors.
                AddDirectory(new FileSystemEntry { SourcePath = normalizedDirectoryPath, TargetPath = normalizedDirectoryPath });
                parentNode = _indexedNodes[normalizedDirectoryPath];
            }

            parentNode.AddItem(fileItem);
            // The file is indexed only after it is attached, so an early return above leaves no
            // index entry behind.
            _indexedFiles[path.TargetPath] = fileItem;
        }

        private void AddIniFile(FileSystemEntry fileSystemEntry)
        {
            var newIniFile = ReadIniFile(fileSystemEntry);
            if (newIniFile != null)
                AddIniFile(newIniFile);
        }

        /// <summary>
        /// INI files are keyed by full target path. A second definition for the same path is merged
        /// into the first, which keeps its place in the folder's IniFiles list.
        /// </summary>
        private void AddIniFile(MsiIniFile newIniFile)
        {
            var iniFile = _indexedIniFiles[newIniFile.TargetPath];
            if (iniFile != null)
            {
                MergeIniFile(iniFile, newIniFile);
                return;
            }

            //add ini file to relevant folder
            var normalizedFolderPath = Path.GetDirectoryName(newIniFile.TargetPath)?.TrimEnd('\\');
            if (string.IsNullOrEmpty(normalizedFolderPath))
                return; //should never happen

            var parentNode = _indexedNodes[normalizedFolderPath];
            if (parentNode == null)
            {
                AddDirectory(new FileSystemEntry { SourcePath = normalizedFolderPath, TargetPath = normalizedFolderPath });
                parentNode = _indexedNodes[normalizedFolderPath];
            }

            parentNode.IniFiles.Add(newIniFile);
            _indexedIniFiles[newIniFile.TargetPath] = newIniFile;
        }

        /// <summary>
        /// Merges updated into current in place. Sections missing from current are appended as they
        /// are. Within a shared section, each key is either appended or has its value, action and
        /// raw flag overwritten. Section names and keys match with a case-sensitive ordinal
        /// comparison, so [Main] and [main] stay separate sections.
        /// </summary>
        private void MergeIniFile(MsiIniFile current, MsiIniFile updated)
        {
            //always reset to current feature in case its undefined
            if (!string.Equals(updated.Feature, current.Feature))
            {
                updated.Feature = current.Feature;
            }


            foreach (var updatedSection in updated.Sections)
            {
                var currentSection = current.Sections.FirstOrDefault(s => s.Section.Equals(updatedSection.Section));
                if (currentSection == null)
                {
                    current.Sections.Add(updatedSection);
                }
                else
                {
                    //merge values
                    foreach (var updatedValue in updatedSection.Values)
                    {
                        var currentValue = currentSection.Values.FirstOrDefault(v => v.Key.Equals(updatedValue.Key));
                        if (currentValue == null)
                        {
                            currentSection.Values.Add(updatedValue);
                        }
                        else
                        {
                            currentValue.Value = updatedValue.Value;
                            currentValue.Action = updatedValue.Action;
                            currentValue.UseRawValue = updatedValue.UseRawValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the file is read-only, cannot be read, or has no lines. The empty
        /// catch turns any read failure into that null, and the caller then skips the INI entry.
        /// </summary>
        private MsiIniFile ReadIniFile(FileSystemEntry fileSystemEntry)
        {
            string[] lines = null;
            try
            {
                var fileAttributes = File.GetAttributes(fileSystemEntry.SourcePath);
                if (!fileAttributes.HasFlag(FileAttributes.ReadOnly))
                {
                    //somehow this can throw an exception that open the file (something ransomware prevention feature) on some cases
                    lines = File.ReadAllLines(fileSystemEntry.SourcePath, Encoding.Default);
                }
            }
            catch
            {

            }

            if (lines.IsEmpty())
                return null;

            var iniFile = new MsiIniFile();
            iniFile.TargetPath = fileSystemEntry.TargetPath;
            iniFile.Feature = fileSystemEntry.Feature;
            iniFile.Sections = new List<MsiIniFileSection>();

            MsiIniFileSection currentSection = null;

            // Lines are not trimmed, so an indented section header is not recognised. Key=value
            // lines before the first section are dropped.
            foreach (var line in lines)
            {
                //Ignore empty lines and comments
                if (line.IsEmpty() || line.StartsWith(";") || line.StartsWith("#"))
                    continue;

                if (line.StartsWith("[") && line.EndsWith("]") && !line.Contains("="))
                {
                    // Strips the brackets, so "[Main]" gives "Main". An empty "[]" is ignored, and
                    // later keys keep going into the previous section.
                    var sectionName = line.Substring(1, line.Length - 2);
                    if (sectionName.IsNotEmpty())
                    {
                        // New Section
                        currentSection = new MsiIniFileSection();
                        currentSection.Section = sectionName;
                        currentSection.Values = new List<MsiIniFileValue>();
                        iniFile.Sections.Add(currentSection);
                    }
                }
                else if (line.Contains("=") && currentSection != null)
                {
                    var keyAndValue = line.Split(new[] { "=" }, System.StringSplitOptions.None);
                    var key = keyAndValue[0];
                    // The key is the text before the first '=', and the value is the line with the
                    // key plus '=' removed. For example, "Path=C:\x=1" gives key "Path" and value
                    // "C:\x=1".
                    var value = line.Replace(key + "=", null);

                    // Lines with an empty value such as "Key=" are skipped, as are lines that
                    // start with '='.
                    if (key.IsNotEmpty() && value.IsNotEmpty())
                    {
                        var iniFileValue = new MsiIniFileValue();
                        iniFileValue.Key = key;
                        iniFileValue.Value = value;

                        currentSection.Values.Add(iniFileValue);
                    }
                }
            }

            return iniFile;
        }
    }
}
