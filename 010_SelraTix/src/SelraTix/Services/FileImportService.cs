/*
 * Imports a tree of directories and files into the open MSI database and copies each file next to
 * the package. It writes Directory, Component, FeatureComponents, File, Shortcut, IniFile, Font,
 * RemoveFile, CreateFolder, Registry, Icon and Media rows. Import walks the tree once to queue
 * work, then runs the queues in a fixed order: directories, files, shortcuts, ini files. Later
 * steps look up the directory and file keys that earlier steps registered in the shared
 * FileImportContext. New sequence numbers follow the highest one already used. Afterwards, other
 * files and Media rows above that start are moved up by the count of new numbers, and the context
 * commits everything at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using SelraTix.Database;
using SelraTix.Commons;
using SelraTix.Shared;
using SelraTix.Database.Config;
using Microsoft.CSharp.RuntimeBinder;

namespace SelraTix.Services
{
    public sealed class FileImportService : IFileImportService
    {
        /// <summary>
        /// MSI File-table attribute bits for compressed and uncompressed sources.
        /// ParseFileAttributes sets at most one of them.
        /// </summary>
        private const int FileAttributeCompressed = 16384;
        private const int FileAttributeNonCompressed = 8192;
        /// <summary>
        /// Matches a run of text in double quotes. GetFullFilePath takes the first match as the
        /// quoted executable path of a command line.
        /// </summary>
        private const string FilePathInQuotesOrWithoutQuotesPattern = "\"([^\"]*)\"";

        /// <summary>
        /// Strips all whitespace, so IsTrueIniFile can tell whether a line has any visible content.
        /// </summary>
        private static readonly Regex Rgx = new Regex(@"\s+");

        /// <summary>
        /// Files with these extensions get a Font-table row when they land directly in FontsFolder.
        /// The check ignores case.
        /// </summary>
        private static readonly HashSet<string> FontExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".ttf",
            ".otf",
            ".compositefont",
            ".fon",
            ".ttc"
        };

        public FileImportResult Import(ICollection<PathReference> paths, FileImportSettings settings)
        {
            // An empty path list returns an empty result before any context is built, so no table
            // is read or changed.
            if (paths.IsEmpty())
            {
                return new FileImportResult.FileImportResultBuilder().Build();
            }

            settings.ProgressCallback?.SetMessage("Preparing to add directories and files...");

            var context = new FileImportContext(paths, settings);
            // LastSequence starts equal to StartSequence. InitMediaOrUpdateSequences later
            // compares the two to tell whether any new sequence number was handed out.
            context.StartSequence = GetStartSequence(context);
            context.LastSequence = context.StartSequence;
            // The feature must be known before any component is added, because AddComponent links
            // every new component to context.Feature.
            InitDefaultFeature(context);

            context.Tree.Roots.ForEach(root =>
            {
                root.WalkTreeDownWithAction(node =>
                {
                    // A directory is queued only if no Directory row exists for its path and
                    // NotAnEmptyParentOfOtherPredefinedDir does not rule it out.
                    if (CanAddDirectory(context, node))
                    {
                        context.AddDirectoriesQueue.Add(() => AddDirectory(node, context));
                        context.TotalDirectories = ++context.TotalDirectories;
                    }

                    var regularFiles = new List<FileItem>();
                    // Each item goes to exactly one queue. Ini handling is checked before shortcut
                    // handling, and everything else is a regular file. Each special kind applies
                    // only when its setting is on.
                    foreach (var item in node.Items)
                    {
                        if (context.HandleIniFiles && IsTrueIniFile(item))
                        {
                            context.AddIniFilesQueue.Add(() => AddIniFile(node, item, context));
                            context.TotalIniFiles = ++context.TotalIniFiles;                            
                        }
                        else if (context.HandleShortcuts && IsShortcut(item))
                        {
                            context.AddShortcutsQueue.Add(() => AddShortcut(node, item, context));
                            context.TotalShortcuts = ++context.TotalShortcuts;
                        }
                        else
                        {
                            regularFiles.Add(item);
                            context.TotalFiles = ++context.TotalFiles;
                        }
                    }

                    // All regular files of one directory go into one AddFiles call, so they can
                    // share a component.
                    if (regularFiles.IsNotEmpty())
                    {
                        context.AddFilesQueue.Add(() => AddFiles(node, regularFiles, context));
                    }
                });
            });

            // The phases run in this order for a reason. AddFiles, AddShortcut and AddIniFile look
            // up directory keys that AddDirectory registers, and AddShortcut looks up file keys
            // and components that AddFiles registers. Progress is reset and given a new total for
            // each phase.
            if (context.AddDirectoriesQueue.IsNotEmpty())
            {
                context.Progress?.AddTotal(context.TotalDirectories);
                context.Progress?.SetMessage("Adding directories...");
                context.AddDirectoriesQueue.ForEach(x => x());
                context.Progress?.Complete();
            }

            if (context.AddFilesQueue.IsNotEmpty())
            {
                context.Progress?.Reset();
                context.Progress?.AddTotal(context.TotalFiles);
                context.Progress?.SetMessage("Adding files...");
                context.AddFilesQueue.ForEach(x => x());
                context.Progress?.Complete();
            }

            if (context.AddShortcutsQueue.IsNotEmpty())
            {
                context.Progress?.Reset();
                context.Progress?.AddTotal(context.TotalShortcuts);
                context.Progress?.SetMessage("Adding shortcuts...");
                context.AddShortcutsQueue.ForEach(x => x());
                context.Progress?.Complete();
            }

            if (context.AddIniFilesQueue.IsNotEmpty())
            {
                context.Progress?.Reset();
                context.Progress?.AddTotal(context.TotalIniFiles);
                context.Progress?.SetMessage("Adding ini files...");
                context.AddIniFilesQueue.ForEach(x => x());
                context.Progress?.Complete();
            }
            
            // When the tree touched the public folder, the custom action that fills the PUBLIC
            // property is added, using the tables held by the context.
            if (context.Tree.IsPublicFolderModified)
            {
                context.Progress?.Reset();
                context.Progress?.SetMessage("Adding custom actions...");
                DependencyManager.Find<CustomActionService>().AddPublicFolderCustomAction(context.CustomActionTable,
                    context.InstallExecuteSequenceTable);
                context.Progress?.Complete();
            }

            // Added and updated File rows are passed on so the sequence shift in
            // InitMediaOrUpdateSequences leaves them alone; they already carry new numbers.
            var fileImportResult = context.FileImportResult;

            context.Progress?.Reset();
            context.Progress?.SetMessage("Updating Media table...");
            // Media/sequences
            InitMediaOrUpdateSequences(context, fileImportResult.AddedFiles.Concat(fileImportResult.UpdatedFiles).ToList());
            context.Progress?.SetMessage("Finalizing file import changes...");
            // Changes are committed only after every queue and the Media update have run.
            context.CommitChanges();

            return fileImportResult;
        }

        private void InitDefaultFeature(FileImportContext context)
        {
            // An empty Feature table gets a default feature row. Otherwise the main feature is
            // taken from the existing Feature and FeatureComponents tables. Every component
            // created during this import is linked to the chosen feature.
            if (context.FeatureTable.Rows.IsEmpty())
            {
                var defaultFeatureRow = MsiDatabaseUtils.InitDefaultFeatureRow(context.FeatureTable);
                context.FeatureTable.AddRow(defaultFeatureRow);
                context.Feature = defaultFeatureRow["Feature"].ValueAsString();
            }
            else
            {
                context.Feature = MsiDatabaseUtils.GetMainFeatureKey(context.FeatureTable, context.FeatureComponentTable);
            }
        }

        /// <summary>
        /// Finds the highest sequence already in use. It takes the LastSequence of this cabinet's
        /// Media row if there is one; otherwise the largest LastSequence over all Media rows;
        /// otherwise the largest File Sequence; otherwise 0. For example, Media rows ending at 40
        /// and 75 and no row for this cabinet give 75.
        /// </summary>
        private int GetStartSequence(FileImportContext context)
        {
            var cabinetMediaRow = FindMediaRowByCabinetName(context.MediaTable, context.CabName);
            var startSequence = 0;

            if (cabinetMediaRow != null)
            {
                startSequence = cabinetMediaRow["LastSequence"].Value.ToInt();
            }
            else if (context.MediaTable.Rows.IsNotEmpty())
            {
                startSequence = context.MediaTable.Rows.Select(row => row["LastSequence"].Value.ToInt()).Max();
            }
            else if (context.FileTable.Rows.IsNotEmpty())
            {
                startSequence = context.FileTable.Rows
                    .Select(row => row["Sequence"].Value.ToInt()).Max();
            }

            return startSequence;
        }

        private void AddDirectory(DirectoryNode directoryNode, FileImportContext context)
        {
            // The tree root maps to TARGETDIR. If that row is missing, it is created from the
            // predefined directory config and the root path is registered to it.
            if (directoryNode.Parent == null)
            {
                var targetDirRow = context.DirectoryTable.FindRows()
                    .Where("Directory", "TARGETDIR").GetSingleResult();
                if (targetDirRow == null)
                {
                    var predefinedDir = PredefinedDirectoryConfig.Default.GetDirectory("TARGETDIR");
                    targetDirRow = AddDirectory(context.DirectoryTable, predefinedDir.Directory, 
                        predefinedDir.Parent, predefinedDir.DefaultDir);
                    context.RegisterAddedDirectory(directoryNode.Path.PathInPackage, targetDirRow);
                }
                else if (!OperatingSystem.IsWindows())
                {
                    // On Windows the root is TARGETDIR's predefined path (%SystemDrive%\), which maps it to the
                    // existing row; elsewhere the root ("/") is not, so it is mapped here.
                    context.RegisterAddedDirectory(directoryNode.Path.PathInPackage, targetDirRow);
                }
            }
            else if(directoryNode.Parent != null)
            {
                // A path that matches a predefined directory uses that directory's fixed key,
                // parent and DefaultDir instead of a generated key. If a row with that key already
                // exists, it is left as is and nothing new is registered.
                var predefinedDir = context.GetPredefinedDirectory(directoryNode.Path.PathInPackage);
                if (predefinedDir != null)
                {
                    var predefinedDirRow = context.DirectoryTable.FindRows().Where("Directory", predefinedDir.Directory).GetSingleResult();
                    if (predefinedDirRow == null)
                    {
                        predefinedDirRow = AddDirectory(context.DirectoryTable, predefinedDir.Directory, predefinedDir.Parent, predefinedDir.DefaultDir);
                        context.RegisterAddedDirectory(directoryNode.Path.PathInPackage, predefinedDirRow);
                    }
                }
                else
                {
                    // The key is made unique from the folder name. The parent key is looked up by
                    // path, so the parent must already have a row or have been added before this
                    // node.
                    var directoryKey = context.DirectoryUCVG.GenerateUniqueFor(directoryNode.DirectoryName);
                    // If the parent path has no registered key, the returned key goes into
                    // Directory_Parent as it is.
                    var directoryParentKey = context.FindDirectoryKey(directoryNode.Parent.Path.PathInPackage);
                    var dirRow = AddDirectory(context.DirectoryTable, directoryKey, directoryParentKey, DbFileNameUtils.FormatFileName(directoryNode.DirectoryName, context.DirectoryShortNameGenerator));

                    context.RegisterAddedDirectory(directoryNode.Path.PathInPackage, dirRow);

                    if (context.HandlePerUserFiles && directoryNode.Path.PathInPackage.StartsWith(@"C:\users", StringComparison.OrdinalIgnoreCase) &&
                        !directoryNode.Path.PathInPackage.StartsWith(@"C:\users\public", StringComparison.OrdinalIgnoreCase) &&
                        !directoryNode.Path.PathInPackage.Equals(@"C:\users\default", StringComparison.OrdinalIgnoreCase) ||
                        directoryNode.Path.PathInPackage.StartsWith(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\", StringComparison.OrdinalIgnoreCase))
                    {
                        // Such folders get a RemoveFile row on a new component under TARGETDIR.
                        // The row has InstallMode 2 (remove on uninstall), DirProperty set to the
                        // new directory key, and no FileName, which makes it refer to the folder
                        // itself.
                        var removeFileComponentKey = AddComponent(context, "RemoveFile", "TARGETDIR")["Component"].ValueAsString();
                        var removeFileRow = context.RemoveFileTable.CreateRow();
                        var removeFileFileKey = context.RemoveFileUCVG.GenerateUniqueFor("RemoveFile_1");
                        removeFileRow["FileKey"].Value = removeFileFileKey;
                        removeFileRow["Component_"].Value = removeFileComponentKey;
                        removeFileRow["DirProperty"].Value = directoryKey;
                        removeFileRow["InstallMode"].Value = 0x0002;
                        context.RemoveFileTable.AddRow(removeFileRow);
                    }

                    // A folder with no subfolders and no items would otherwise have no component.
                    // It gets one, keyed after the directory, plus a CreateFolder row, so
                    // installation creates the folder.
                    if (directoryNode.Children.IsEmpty() && directoryNode.Items.IsEmpty())
                    {
                        var createdDirectoryComponentKey = CreateComponentForPath(context, directoryNode.Path.PathInPackage, directoryKey, directoryKey)["Component"].ValueAsString();
                        //CreatedDirectory contain the empty directory that need to be created while installing.
                        AddCreateFolder(context, directoryKey, createdDirectoryComponentKey);
                    }
                }
            }

            // Progress counts one step per queued directory, which matches TotalDirectories.
            context.Progress?.AddProcessed();
        }

        private bool CanAddDirectory(FileImportContext context, DirectoryNode directoryNode)
        {
            // Both conditions are read while Import walks the tree, before any queued directory
            // has been added.
            return context.FindDirectoryRows(directoryNode.Path.PathInPackage).IsEmpty() &&
                   NotAnEmptyParentOfOtherPredefinedDir(context, directoryNode);
        }

        /// <summary>
        /// Returns false only for a non-predefined directory whose whole content sits inside
        /// predefined descendants, such as a folder whose only child is a predefined folder that
        /// holds the files. Such a folder needs no row of its own. It returns true for predefined
        /// directories, for directories with no predefined descendant, and whenever a file or a
        /// leaf folder lies outside the most recent predefined match.
        /// </summary>
        private bool NotAnEmptyParentOfOtherPredefinedDir(FileImportContext context, DirectoryNode directoryNode)
        {
            var childPredefinedDirCountUnderPath = 0;
            var hasFilesBeforeHittingChildPredefinedDir = false;
            var hasEmptyDirBeforeHittingChildPredefinedDir = false;
            string lastPredefinedDirectoryMatch = null;

            // the top parent doesn't need further children info so we'll skip it.
            if (context.GetPredefinedDirectory(directoryNode.Path.PathInPackage) == null)
            {
                // in case the addedDir did not go pass the last predefined dir, meaning we don't
                // know the full path yet and the addedDir must have children under it
                hasFilesBeforeHittingChildPredefinedDir |= directoryNode.Items.IsNotEmpty();

                // Walk the tree and assume a predefined dir has no child predefined dir.
                directoryNode.WalkTreeDownWithAction(node =>
                {
                    if (context.GetPredefinedDirectory(node.Path.PathInPackage) != null)
                    {
                        childPredefinedDirCountUnderPath++;
                        // Only the latest match is kept. The StartsWith test below therefore
                        // treats a node as covered only while it lies under that one path.
                        lastPredefinedDirectoryMatch = node.Path.PathInPackage;
                    }

                    // if empty dirs or files are under the addedDir before hitting a child predefined dir
                    // we can't skip that predefined dir and have to preserve the empty dirs and files under it.
                    // If file is under a predefniedDir it already goes to other deeper predefinedDir and can be skipped.
                    // That's why an addedDir can't be skipped since it has predefinedDir files under it. 
                    if (lastPredefinedDirectoryMatch == null || !node.Path.PathInPackage.StartsWith(lastPredefinedDirectoryMatch,
                            StringComparison.OrdinalIgnoreCase))
                    {
                        hasFilesBeforeHittingChildPredefinedDir |= node.Items.IsNotEmpty();
                        hasEmptyDirBeforeHittingChildPredefinedDir |= node.Children.IsEmpty();
                    }
                });
                
            }

            return hasFilesBeforeHittingChildPredefinedDir || hasEmptyDirBeforeHittingChildPredefinedDir ||
                   childPredefinedDirCountUnderPath == 0;
        }

        private MsiDataRow AddDirectory(MsiDataTable dirTable, string key, string parentDir, string defaultDir)
        {
            // Creates and adds a Directory row. Callers supply a key that is already unique.
            var dirRow = dirTable.CreateRow();
            dirRow["Directory"].Value = key;
            dirRow["Directory_Parent"].Value = parentDir;
            dirRow["DefaultDir"].Value = defaultDir;
            dirTable.AddRow(dirRow);
            return dirRow;
        }

        private void AddCreateFolder(FileImportContext context, string createdDirectoryKey, string componentKey)
        {
            // A directory and component pair that is already present is not added again, so
            // several callers may ask for the same folder.
            if (context.CreateFolderTable.FindRows().Where("Directory_", createdDirectoryKey)
                .Where("Component_", componentKey).GetSingleResult() == null)
            {
                var table = context.CreateFolderTable;
                var row = table.CreateRow();
                row["Directory_"].Value = createdDirectoryKey;
                row["Component_"].Value = componentKey;
                table.AddRow(row);
            }
        }

        private void AddFiles(DirectoryNode node, ICollection<FileItem> files, FileImportContext context)
        {
            // When the settings name a component that exists, every file of this directory goes
            // into that one component. Otherwise each file whose name ends with one of the
            // SingleComponentFileExtensions gets a component of its own, and all other files share
            // one.
            var singleComponentFile = context.SingleComponent.IsNotEmpty() && context.ComponentTable.FindRows()
                .Where("Component", context.SingleComponent).GetSingleResult() != null;
            List<FileItem> singleFileComponentFiles;
            List<FileItem> multipleComponentFiles;
            if (singleComponentFile)
            {
                singleFileComponentFiles = new List<FileItem>();
                multipleComponentFiles = files.ToList();
            }
            else
            {
                singleFileComponentFiles = files.Where(x =>
                    MsiDatabaseConstants.SingleComponentFileExtensions.Any(y => Path.GetFileName(x.FileName).EndsWith(y, StringComparison.OrdinalIgnoreCase))).ToList();
                multipleComponentFiles = files.Except(singleFileComponentFiles).ToList();
            }
            var singleComponentFilesSplitted = new List<List<FileItem>>();

            if (singleFileComponentFiles.IsNotEmpty())
            {
                // Each such file becomes a one-item list, so it ends up with its own component.
                singleComponentFilesSplitted.AddRange(
                    singleFileComponentFiles.Select(x => new List<FileItem>() { x }));
            }

            if (multipleComponentFiles.IsNotEmpty())
            {
                singleComponentFilesSplitted.Add(multipleComponentFiles);
            }

            foreach (var fileList in singleComponentFilesSplitted)
            {
                // StrCmpLogicalW compares runs of digits by value, so file2.txt sorts before
                // file10.txt. The first file added from a list becomes the key path of that list's
                // component.
                fileList.Sort((x, y) => NativeMethods.StrCmpLogicalW(x.FileName, y.FileName));

            // Reset for each list. A list starts without a component unless the single-component
            // setting supplies one, so lists never share a generated component.
            MsiDataRow componentRow = null;
            if (singleComponentFile)
            {
                componentRow = context.ComponentTable.FindRows().Where("Component", context.SingleComponent).GetSingleResult();
            }

            var fileRows = new List<MsiDataRow>();

            foreach (var item in fileList)
            {
                // The copy runs before anything is recorded. A failed copy is registered as an
                // error by CopyFile and gets no row, although progress still counts the file.
                var fileCopyInfo = CopyFile(context, node, item);
                var existingRows = context.FindFileRows(item.Path.PathInPackage);

                // In update mode, a path that is already imported keeps its existing File rows.
                // They only get new sequence numbers inside this import's range and are reported
                // as updated.
                if (fileCopyInfo != FileCopyInfo.Error && context.UpdateExistingFiles && existingRows.IsNotEmpty())
                {
                    existingRows.ForEach(row =>
                    {
                        row["Sequence"].Value = context.NextSequence();
                        context.RegisterUpdatedFile(row);
                    });
                }
                else if (fileCopyInfo != FileCopyInfo.Error)
                {
                    if (!context.UpdateExistingFiles || existingRows.IsEmpty())
                    {
                        var parentDirKey = context.FindDirectoryKey(node.Path.PathInPackage);

                        // component row might have been initialized for a predefined dir with an empty dir
                        if (componentRow == null)
                        {
                            // The component is created from the first file that needs one, and
                            // later files in the same list share it.
                            componentRow = CreateComponentForPath(context, item.Path.PathInPackage, item.FileName, parentDirKey);
                        }

                        var componentKey = componentRow["Component"].ValueAsString();

                        // Builds with separate external files mark each file uncompressed.
                        // Otherwise ParseFileAttributes decides from the database's image type.
                        var fileRow = AddFileRow(context, componentKey, item, context.CabBuildMethod == CabBuildMethod.CreateSeparateExternalFiles);
                        context.RegisterAddedFile(item.Path.PathInPackage, fileRow);

                        // Only files whose directory key is exactly FontsFolder get a Font row.
                        // Subfolders of it do not count.
                        if (parentDirKey == "FontsFolder" && FontExtensions.Contains(Path.GetExtension(item.FileName)))
                        {
                            var fontRow = context.FontTable.CreateRow();
                            fontRow["File_"].Value = fileRow["File"].ValueAsString();
                            context.FontTable.AddRow(fontRow);
                        }

                        fileRows.Add(fileRow);
                    }
                }

                context.Progress?.AddProcessed();
            }

            var keyPathFileRow = fileRows.FirstOrDefault();
            // A key path is set only when the component has none, so a single component that
            // already has a key path keeps it.
            if (keyPathFileRow != null && componentRow != null && componentRow["KeyPath"].Value == null)
            {
                componentRow["KeyPath"].Value = keyPathFileRow["File"].ValueAsString();
            }
        }
        }

        private void AddShortcut(DirectoryNode node, FileItem shortcut, FileImportContext context)
        {
            // Works out what the .lnk points to and writes one Shortcut row. Its Target and
            // Component_ depend on how the target maps into the package: an imported file, an
            // imported directory, a rooted path outside the package, or anything else, which is
            // stored in a property.
            var parentDirKey = context.FindDirectoryKey(node.Path.PathInPackage);
            var advertisedShortcutTarget = MsiDatabaseUtils.GetAdvertisedShortcutTarget(shortcut.Path.PathOnDisk);
            var targetFile = GetShortcutTargetFile(shortcut.Path.PathOnDisk);
            // always shortcut when avaialbe
            var shortcutTargetPath = advertisedShortcutTarget.IsNotEmpty()
                ? advertisedShortcutTarget
                : targetFile.TargetPath;

            // The key comes from the link name without its extension and is made unique with the
            // _S suffix when needed.
            var shortcutKeyName = Path.GetFileNameWithoutExtension(shortcut.FileName);
            var shortcutKey = MsiDatabaseUtils.GenerateUniqueKey(context.ShortcutTable, "Shortcut", shortcutKeyName, "_S");

            var shortcutRow = context.ShortcutTable.CreateRow();
            shortcutRow["Shortcut"].Value = shortcutKey;
            shortcutRow["Directory_"].Value = parentDirKey;
            var shortName = DbFileNameUtils.FormatFileName(Path.GetFileName(Path.GetFileNameWithoutExtension(shortcut.Path.PathInPackage)), context.ShortcutShortNameGenerator);
            
            shortcutRow["Name"].Value = shortName;
            // The three lookups decide which branch below is used, with file matches checked
            // before directory matches.
            var targetFileKey = context.FindFileKey(shortcutTargetPath);
            var targetFileComponentKey = context.FindFileComponentKey(shortcutTargetPath);
            var targetDirKey = context.FindDirectoryKey(shortcutTargetPath);

            if (targetFileKey.IsNotEmpty() && targetFileComponentKey.IsNotEmpty())
            {
                var componentRow = context.ComponentTable.FindRows().Where("Component", targetFileComponentKey).GetSingleResult();
                // If the target file is not its component's key path, and the path is not
                // per-user, a new component is created in the same directory. The file becomes its
                // key path, and the file row moves to it, so the shortcut's component is keyed by
                // its target.
                if (componentRow["KeyPath"].ValueAsString() != targetFileKey)
                {
                    if (!context.HandlePerUserFiles || 
                        !shortcutTargetPath.StartsWith(@"C:\users", StringComparison.OrdinalIgnoreCase) ||
                        shortcutTargetPath.StartsWith(@"C:\users\public", StringComparison.OrdinalIgnoreCase) ||
                        shortcutTargetPath.Equals(@"C:\users\default", StringComparison.OrdinalIgnoreCase))
                    {
                        var currentKeyPathComponentLocation = componentRow["Directory_"].Value.SafeToString();
                        // Aduting
                        // avoid existing row components to ensure the shortcut asscoiated with a new component,
                        // so a dir with shortcut and exe can be authorable separately. Don't assume shortcut will
                        // map to a single exe
                        componentRow = CreateComponentForPath(context, shortcutTargetPath,
                            targetFileKey, currentKeyPathComponentLocation);
                        componentRow["KeyPath"].Value = targetFileKey;

                        // use the now updated shortcut target file component key since it's referenced already in other files
                        context.FindFileRows(shortcutTargetPath).First()["Component_"].Value = componentRow["Component"].Value;
                    }
                }

                // The feature is looked up through the component the shortcut will use, which may
                // be the one just created.
                var featureComponentRow = context.FeatureComponentTable.FindRows()
                    .Where("Component_", componentRow["Component"].ValueAsString()).GetSingleResult();

                shortcutRow["Component_"].Value = componentRow["Component"].Value;
                // Per-user targets get a formatted file reference, [#fileKey]. All others get the
                // component's feature name as Target, which under Windows Installer rules makes
                // the shortcut advertised.
                if (context.HandlePerUserFiles && shortcutTargetPath.StartsWith(@"C:\users", StringComparison.OrdinalIgnoreCase) &&
                    !shortcutTargetPath.StartsWith(@"C:\users\public", StringComparison.OrdinalIgnoreCase) &&
                    !shortcutTargetPath.Equals(@"C:\users\default", StringComparison.OrdinalIgnoreCase))
                {
                    shortcutRow["Target"].Value = "[#" + targetFileKey + "]";
                }
                else
                {
                    shortcutRow["Target"].Value = featureComponentRow["Feature_"].Value;
                }
            }
            else if (targetDirKey.IsNotEmpty())
            {
                // A target that is an imported directory becomes a [dirKey] reference. It gets a
                // component without a key path, which adds a CreateFolder row unless the directory
                // is TARGETDIR or SystemFolder.
                shortcutRow["Target"].Value = "[" + targetDirKey + "]";
                var componentRow = AddNullKeyPathComponent(context, targetDirKey, targetDirKey);
                shortcutRow["Component_"].Value = componentRow["Component"].Value;
            }
            else if (shortcutTargetPath.IsPathRooted())
            {
                // A rooted target outside the package keeps its path, with any imported file or
                // directory parts rewritten as formatted references.
                shortcutRow["Target"].Value = ConvertPaths(context, shortcutTargetPath);
                var componentRow = AddComponent(context, "Shortcut", "TARGETDIR");
                shortcutRow["Component_"].Value = componentRow["Component"].Value;
            }
            else
            {
                var propertyRow = context.PropertyTable.CreateRow();
                // Any other target is stored in a property whose name starts from SHORTCUTTARGET1
                // and is made unique, and Target refers to it as [property].
                var propertyName = MsiDatabaseUtils.GenerateUniqueKey(context.PropertyTable, "Property", "SHORTCUTTARGET" + (1).ToString());
                propertyRow["Property"].Value = propertyName;
                propertyRow["Value"].Value = shortcutTargetPath;
                context.PropertyTable.AddRow(propertyRow);

                shortcutRow["Target"].Value = "[" + propertyName + "]";

                var componentRow = AddNullKeyPathComponent(context, propertyName, "TARGETDIR");
                shortcutRow["Component_"].Value = componentRow["Component"].Value;
            }

            // Arguments get the same path-to-key rewriting. With no WSH data they stay null.
            shortcutRow["Arguments"].Value = targetFile != null ? ConvertPaths(context, targetFile.Arguments) : null;

            // The working directory is first reduced to a rooted path and mapped to a directory
            // key. If that fails, the raw text goes into a new property, and that property's name
            // fills WkDir.
            var shortcutWkDir = targetFile != null ? context.FindDirectoryKey(GetFullFilePath(targetFile.WorkingDirectory)) : null;
            if (shortcutWkDir.IsNotEmpty())
            {
                shortcutRow["WkDir"].Value = shortcutWkDir;
            }
            else if (targetFile != null && targetFile.WorkingDirectory.IsNotEmpty())
            {
                var propertyRow = context.PropertyTable.CreateRow();
                var propertyName = MsiDatabaseUtils.GenerateUniqueKey(context.PropertyTable, "Property", "SHORTCUTWKDIR" + (1).ToString());
                propertyRow["Property"].Value = propertyName;
                propertyRow["Value"].Value = targetFile.WorkingDirectory;
                context.PropertyTable.AddRow(propertyRow);

                shortcutRow["WkDir"].Value = propertyName;
            }

            // IconLocation has the form path,index. An empty path falls back to the shortcut
            // target, and a missing index to 0. For example, C:\App\app.exe,2 asks for icon 2 of
            // app.exe.
            var shortcutInconLocation = (targetFile?.IconLocation ?? string.Empty).Split(",".ToCharArray());
            var shortcutIconPath = shortcutInconLocation[0].IsNotEmpty() ? shortcutInconLocation[0] : shortcutTargetPath;
            // DO NOT ASSUME targe type of exe
            // Targe must exists before extraing the icon.
            shortcutIconPath = Environment.ExpandEnvironmentVariables(shortcutIconPath);
            var iconNodeResourceIndex = shortcutInconLocation.Length > 1 ? shortcutInconLocation[1] : "0";

            // Extraction needs an integer index and a file that exists after environment
            // expansion. Otherwise the shortcut gets no icon.
            if (shortcutIconPath.IsNotEmpty() && iconNodeResourceIndex.IsNotEmpty() && iconNodeResourceIndex.IsInt() && File.Exists(shortcutIconPath))
            {
                var image = IconExtractor.ExtractIconAtPosition(shortcutIconPath, iconNodeResourceIndex.ToInt());
                if (image.IsNotEmpty())
                {
                
                    // Icon keys are made unique from the base name Icon, so every shortcut with an
                    // icon gets its own Icon row.
                    var iconKeyName = context.IconTableUCVG.GenerateUniqueFor("Icon");
                    MsiDataRow iconRow = context.IconTable.CreateRow();
                    iconRow["Name"].Value = iconKeyName;
                    iconRow["Data"].Value = image;
                    context.IconTable.AddRow(iconRow);
                    shortcutRow["Icon_"].Value = iconKeyName;
                    image.Close();
                }
            }

            // The row is added only after all its columns are filled.
            context.ShortcutTable.AddRow(shortcutRow);

            context.Progress?.AddProcessed();
        }

        private void AddIniFile(DirectoryNode node, FileItem iniFile, FileImportContext context)
        {
            // Each key=value line inside a section becomes an IniFile row with Action 0, which
            // adds the line. All rows share one component without a key path in the ini file's
            // directory. The .ini file itself is never added as a File row.
            var iniContent = ReadIniFile(iniFile.Path.PathOnDisk);
            string shortFileName = DbFileNameUtils.FormatFileName(iniFile.FileName, context.IniFileShortNameGenerator);
            if (iniContent.IsEmpty())
            {
                return;
            }
            var currentSection = string.Empty;

            var directoryKey = context.FindDirectoryKey(node.Path.PathInPackage);
            var componentRow = AddNullKeyPathComponent(context, iniFile.FileName, directoryKey);
            UpdateComponentAttributes(context, componentRow, directoryKey);

            foreach (var item in iniContent)
            {
                if (item.StartsWith("[") && item.EndsWith("]") && !item.Contains("="))
                {
                    // A bracketed line without = starts a new section. Lines before the first
                    // section are ignored.
                    currentSection = item.Substring(1, item.Length - 2);
                }
                else if (item.Contains("=") && currentSection != string.Empty)
                {
                    string[] keyAndValue = item.Split(new string[] { "=" }, StringSplitOptions.None);
                    string currentKey = keyAndValue[0];

                    // An entry whose file name, section and key already exist in the table is
                    // skipped, so the first occurrence wins.
                    if (context.IniFileTable.Rows.Where(row => row["FileName"].ValueAsString() == shortFileName).Where(row => row["Section"].ValueAsString() == currentSection).Where(row => row["Key"].ValueAsString() == currentKey).Any())
                    {
                        continue;
                    }

                    // The value is the line with every key= text removed. For Path=C:\App the key
                    // is Path and the value is C:\App.
                    var value = item.Replace(currentKey + "=", null);

                    var newRow = context.IniFileTable.CreateRow();
                    var iniKeyName = context.IniFileUCVG.GenerateUniqueFor(iniFile.FileName);
                    newRow["IniFile"].Value = iniKeyName;
                    newRow["FileName"].Value = shortFileName;
                    newRow["DirProperty"].Value = directoryKey;
                    newRow["Section"].Value = currentSection;
                    // Brackets are escaped first, so literal text survives Formatted evaluation.
                    // Then known paths are turned into key references.
                    newRow["Key"].Value = ConvertPaths(context, EscapeSquareBrackets(currentKey));
                    newRow["Value"].Value = ConvertPaths(context, EscapeSquareBrackets(value));
                    newRow["Action"].Value = 0;
                    newRow["Component_"].Value = componentRow["Component"].Value;
                    context.IniFileTable.AddRow(newRow);

                    // Progress counts each entry written, not each ini file.
                    context.Progress?.AddProcessed();
                }
            }
        }

        private string EscapeSquareBrackets(string text)
        {
            // Turns each [ and ] into the Formatted escapes [\[] and [\]]. For example, a[1]
            // becomes a[\[]1[\]]. Text without brackets comes back unchanged.
            if (text.Contains("[") || text.Contains("]"))
            {
                var sb = new StringBuilder();
                foreach (var ch in text)
                {
                    switch (ch)
                    {
                        case '[':
                            sb.Append("[\\[]");
                            break;
                        case ']':
                            sb.Append("[\\]]");
                            break;
                        default:
                            sb.Append(ch);
                            break;
                    }
                }
                text = sb.ToString();
            }

            return text;
        }

        private string[] ReadIniFile(string path)
        {
            try
            {
                // Reads the file with the system default encoding. Any read failure returns null
                // instead of throwing.
                var content = File.ReadAllLines(path, Encoding.Default);
                return content;
            }
            catch
            {
                return null;
            }
        }

        private string ConvertPaths(FileImportContext context, string text)
        {
            // Each path found by PathToKeySearchService is replaced with a Formatted reference:
            // [key] for a directory, [!key] for a file's short path, and [#key] for a file's full
            // path. Each replacement affects every occurrence of that path, in the order the
            // results arrive.
            var pathToKeySearchService = DependencyManager.Find<PathToKeySearchService>();
            foreach (var symbolSearchResult in pathToKeySearchService.Search(text, context.FindFileKey, context.FindDirectoryKey))
            {
                if (symbolSearchResult.IsDirectory)
                {
                    text = text.Replace(symbolSearchResult.Path, "[" + symbolSearchResult.Key + "]");
                }
                else if (symbolSearchResult.IsShortPath)
                {
                    text = text.Replace(symbolSearchResult.Path, "[!" + symbolSearchResult.Key + "]");
                }
                else // File
                {
                    text = text.Replace(symbolSearchResult.Path, "[#" + symbolSearchResult.Key + "]");
                }
            }

            return text;
        }

        private MsiDataRow CreateComponentForPath(FileImportContext context, string path, string possibleComponentName, string directoryKey)
        {
            // standard user folders need to have a registry entry as key path
            if (path.StartsWith(@"C:\users\", StringComparison.OrdinalIgnoreCase) &&
                !path.StartsWith(@"C:\users\public\", StringComparison.OrdinalIgnoreCase) &&
                context.HandlePerUserFiles)
            {
                var componentRow = AddComponent(context, possibleComponentName, directoryKey);
                var componentKey = componentRow["Component"].ValueAsString();
                var regRow = context.RegistryTable.CreateRow();
                var regKeyName = context.RegistryUCVG.GenerateUniqueFor("Reg_1");

                regRow["Registry"].Value = regKeyName;
                regRow["Root"].Value = 1;
                regRow["Key"].Value = @"Software\[ProductName]\[ProductVersion]";
                regRow["Value"].Value = @"#1";
                regRow["Name"].Value = componentKey;
                regRow["Component_"].Value = componentKey;
                context.RegistryTable.AddRow(regRow);

                componentRow["KeyPath"].Value = regKeyName;
                // Attributes become RegistryKeyPath alone, which replaces the 0 set by
                // AddComponent.
                componentRow["Attributes"].Value = (int)MsiComponentAttributesFlags.msidbComponentAttributesRegistryKeyPath;

                return componentRow;
            }

            var normalComponentRow = AddComponent(context, possibleComponentName, directoryKey);
            // Other components take their attribute flags from the directory's ancestors.
            UpdateComponentAttributes(context, normalComponentRow, directoryKey);

            return normalComponentRow;
        }

        private MsiDataRow AddNullKeyPathComponent(FileImportContext context, string possibleComponentKey, string directoryKey)
        {
            var componentRow = AddComponent(context, possibleComponentKey, directoryKey);
            var componentKey = componentRow["Component"].ValueAsString();

            // TARGETDIR and SystemFolder never get CreateFolder rows. Any other directory gets
            // one, so the component still refers to its folder even without a key path.
            if (!"TARGETDIR".Equals(directoryKey) && !"SystemFolder".Equals(directoryKey))
            {
                AddCreateFolder(context, directoryKey, componentKey);
            }

            return componentRow;
        }

        private MsiDataRow AddComponent(FileImportContext context, string possibleComponentKey, string directoryKey)
        {
            var componentRow = context.ComponentTable.CreateRow();
            var componentKey = context.ComponentUCVG.GenerateUniqueFor(possibleComponentKey);
            componentRow["Component"].Value = componentKey;
            // Every call creates a new component with a fresh GUID in uppercase and braces. Two
            // calls with the same name therefore give two components with distinct keys.
            componentRow["ComponentId"].Value = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
            componentRow["Directory_"].Value = directoryKey;
            componentRow["Attributes"].Value = 0;
            context.ComponentTable.AddRow(componentRow);

            // add feature component if needed
            if (context.FeatureComponentTable.FindRows().Where("Feature_", context.Feature).Where("Component_", componentKey).GetSingleResult() == null)
            {
                var featureComponentRow = context.FeatureComponentTable.CreateRow();
                featureComponentRow["Feature_"].Value = context.Feature;
                featureComponentRow["Component_"].Value = componentKey;
                context.FeatureComponentTable.AddRow(featureComponentRow);
            }

            return componentRow;
        }

        /// <summary>
        /// Walks from the folder up to the root and sets a flag for every matching ancestor.
        /// Example: an x64 folder inside a system folder gives 16 + 256 = 272.
        /// </summary>
        private void UpdateComponentAttributes(FileImportContext context, MsiDataRow componentRow, string directoryKey)
        {
            // Flags are combined with OR, so a flag found at several ancestors counts once. The
            // result replaces the component's earlier Attributes value.
            var attrToAdd = 0;

            WalkDirectoryTreeUpWithAction(context.DirectoryTable, directoryKey, (nextKey) =>
            {
                if (MsiDatabaseConstants.SystemFolders.Contains(nextKey))
                {
                    attrToAdd |= (int)MsiComponentAttributesFlags.msidbComponentAttributesPermanent; // systemFolder attribute
                }

                if (MsiDatabaseConstants.X64Folders.Contains(nextKey))
                {
                    attrToAdd |= (int)MsiComponentAttributesFlags.msidbComponentAttributes64bit;
                }

                if (MsiDatabaseConstants.SharedDllCountFolders.Contains(nextKey))
                {
                    attrToAdd |= (int)MsiComponentAttributesFlags.msidbComponentAttributesSharedDllRefCount;
                }
            });

            componentRow["Attributes"].Value = attrToAdd;
        }

        private MsiDataRow AddFileRow(FileImportContext context, string componentKey, FileItem fileItem, bool isNonCompressed)
        {
            var fileRow = context.FileTable.CreateRow();
            // The key is made unique from the file name. Version and language are read from the
            // file on disk through the database helper.
            var fileKeyName = context.FileUCVG.GenerateUniqueFor(fileItem.FileName);
            fileRow["File"].Value = fileKeyName;
            fileRow["Component_"].Value = componentKey;
            fileRow["FileSize"].Value = fileItem.Size;
            fileRow["Version"].Value = MsiDatabaseManager.GetDatabase().GetFileVersion(fileItem.Path.PathOnDisk);
            fileRow["Language"].Value = MsiDatabaseManager.GetDatabase().GetFileLanguage(fileItem.Path.PathOnDisk);
            fileRow["Attributes"].Value = ParseFileAttributes(fileItem.Attributes, isNonCompressed);
            // The sequence is the next number from the context, so files are numbered in the order
            // AddFiles processes them.
            fileRow["Sequence"].Value = context.NextSequence(); ;
            // The name is formatted with the file short-name generator, giving the File table's
            // FileName form.
            fileRow["FileName"].Value = DbFileNameUtils.FormatFileName(fileItem.FileName, context.FileShortNameGenerator);
            context.FileTable.AddRow(fileRow);
            return fileRow;
        }

        /// <summary>
        /// Does nothing unless new sequence numbers were handed out. The cabinet's Media row is
        /// then created or set to LastSequence. Every other File row and Media row above the start
        /// moves up by the number of new sequences. For example, start 10 and last 15 give an
        /// increment of 5: an unrelated file at 12 moves to 17, and another Media row ending at 20
        /// moves to 25.
        /// </summary>
        private void InitMediaOrUpdateSequences(FileImportContext context, IEnumerable<MsiDataRow> addedAndModifiedFiles)
        {
            var cabinetName = context.CabName;
            var originalSequence = context.StartSequence;
            var lastSequence = context.LastSequence;

            // checks if the lastSequence sets for the media row is bigger than the original one, if yes then
            // other files with the sequence bigger than the original lastSequence should be updated.
            if (lastSequence > originalSequence)
            {
                var cabinetMedias = new List<MsiDataRow>
                {
                    // ensures the cabinet media is at least exist
                    AddMediaRow(context.MediaTable, cabinetName, lastSequence)
                };

                // skip files modified/added
                var filesToUpdateSequence = context.FileTable.Rows
                    .Where(x => x["Sequence"].Value.ToInt() > originalSequence).Except(addedAndModifiedFiles)
                    .ToList();
                var increment = lastSequence - originalSequence;

                foreach (var fileRow in filesToUpdateSequence)
                {
                    var currentSequence = fileRow["Sequence"].Value.ToInt();
                    fileRow["Sequence"].Value = currentSequence + increment;
                }

                var cabinetRowsToUpdate = context.MediaTable.Rows
                    .Where(x => x["LastSequence"].Value.ToInt() > originalSequence).Except(cabinetMedias)
                    .ToList();

                foreach (var cab in cabinetRowsToUpdate)
                {
                    var currentSequence = Convert.ToInt32(cab["LastSequence"].Value);
                    cab["LastSequence"].Value = currentSequence + increment;
                }
            }
        }


        private MsiDataRow AddMediaRow(MsiDataTable mediaTable, string cabinetName, int lastSequence)
        {
            // Reuses the cabinet's Media row and updates its LastSequence, or adds a new row when
            // there is none.
            var mediaRow = FindMediaRowByCabinetName(mediaTable, cabinetName);
            if (mediaRow == null)
            {
                mediaRow = MsiDatabaseUtils.InitMediaRow(mediaTable, cabinetName, lastSequence);
                mediaTable.AddRow(mediaRow);
            }
            else
            {
                mediaRow["LastSequence"].Value = lastSequence;
            }

            return mediaRow;
        }

        private MsiDataRow FindMediaRowByCabinetName(MsiDataTable mediaTable, string cabinetName)
        {
            // Cabinet names are compared case-sensitively. When several rows share a cabinet, the
            // one with the lowest DiskId is returned.
            return mediaTable.Rows.Where(x => x["Cabinet"].ValueAsString().Equals(cabinetName)).OrderBy(x => x["DiskId"].Value).FirstOrDefault();
        }

        private int ParseFileAttributes(System.IO.FileAttributes attr, bool isNonCompressed)
        {
            // Read-only, hidden and system map to MSI bits 1, 2 and 4. Then either the
            // non-compressed bit is added for external files, or the compressed bit is added when
            // the package image type is not already compressed. For example, a read-only hidden
            // file in an uncompressed package gives 1 + 2 + 16384 = 16387.
            var result = 0;

            if (attr.HasFlag(System.IO.FileAttributes.ReadOnly))
            {
                result += 0x0001;
            }

            if (attr.HasFlag(System.IO.FileAttributes.Hidden))
            {
                result += 0x0002;
            }

            if (attr.HasFlag(System.IO.FileAttributes.System))
            {
                result += 0x0004;
            }

            if (isNonCompressed)
            {
                result += FileAttributeNonCompressed;    // 'msidbFileAttributesNonCompressed'  
            }
            else if (!IsCompressedImageType())
            {
                result += FileAttributeCompressed;    // 'msidbFileAttributesCompressed'  
            }

            return result;
        }

        private bool IsCompressedImageType()
        {
            // True when any listed image-type flag is fully set in the Word Count property of the
            // summary information.
            return MsiDatabaseConstants.ComporessedImageType.OrderByDescending(x => x)
                .Any(imageType => (MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount & imageType) == imageType);
        }

        private void WalkDirectoryTreeUpWithAction(MsiDataTable directoryTable, string directoryKey, Action<string> action)
        {
            // Calls the action for the starting directory and then for each parent, following
            // Directory_Parent until a key has no row. If the starting key has no row, the action
            // is never called.
            var nextKeys = new Stack<string>();
            nextKeys.Push(directoryKey);

            while (nextKeys.Any())
            {
                directoryKey = nextKeys.Pop();
                var directoryRow = directoryTable.FindRows().Where("Directory", directoryKey)
                    .GetSingleResult();

                if (directoryRow != null)
                {
                    action(directoryKey);
                    nextKeys.Push(directoryRow["Directory_Parent"].ValueAsString());
                }
            }
        }

        private IWshRuntimeLibrary.IWshShortcut GetShortcutTargetFile(string shortcutPath)
        {
            // The .lnk is loaded through the WSH COM object. IO and access errors give null, and
            // other exceptions reach the caller.
            try
            {
                IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                return (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutPath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                //We do not log this exception
                // Many shortcut files are orphaned from their source data as well as source app uninstall deletes the source shortcut.
            }
            return null;
        }

        private FileCopyInfo CopyFile(FileImportContext context, DirectoryNode directoryNode, FileItem file)
        {
            try
            {
                string destinationFileName;
                var dbPath = Path.GetDirectoryName(MsiDatabaseManager.GetDatabase().MsiFilePath);
                // Builds with separate external files put every file flat beside the MSI.
                // Otherwise the file goes into a source tree under the MSI folder, built from the
                // Directory rows, and missing folders are created.
                if (context.CabBuildMethod == CabBuildMethod.CreateSeparateExternalFiles)
                {
                    destinationFileName = Path.Combine(dbPath, file.FileName);
                }
                else
                {
                    var directories = context.FindDirectoryRows(directoryNode.Path.PathInPackage);
                    // When several Directory rows map to the node's path, the first one sets the
                    // source folder.
                    var msiSourcePath = GetMsiSourcePath(context, directories.FirstOrDefault(), file);
                    destinationFileName = Path.Combine(dbPath, msiSourcePath);
                    var targetDirectory = Path.GetDirectoryName(destinationFileName);

                    if (!Directory.Exists(targetDirectory))
                    {
                        Directory.CreateDirectory(targetDirectory);
                    }
                }

                // existed decides the result: Overwrite when a file was already at the
                // destination, New otherwise, whether or not a copy was needed.
                var existed = File.Exists(destinationFileName);

                if (existed)
                {
                    // make sure the file is writable
                    File.SetAttributes(destinationFileName, FileAttributes.Normal);
                }

                // ignore same file in same dir
                if (!file.Path.PathOnDisk.Equals(destinationFileName, StringComparison.OrdinalIgnoreCase) ||
                    !File.Exists(file.Path.PathOnDisk))
                {
                    // Copying overwrites the destination, whose attributes were reset to Normal
                    // just above.
                    File.Copy(file.Path.PathOnDisk, destinationFileName, true);
                    return existed ? FileCopyInfo.Overwrite : FileCopyInfo.New;
                }

                return existed ? FileCopyInfo.Overwrite : FileCopyInfo.New;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // Only IO and access errors are caught here. They are logged and registered in the
                // import result, and AddFiles then skips the file.
                Logger.Warn("Failed to copy file due to: " + e.Message);
                context.RegisterError(e.Message, file.Path.PathOnDisk);  
                return FileCopyInfo.Error;
            }
        }

        private string GetMsiSourcePath(FileImportContext context, MsiDataRow directoryRow, FileItem file = null)
        {
            string sourcePath = string.Empty;

            // Walks from the file's directory up to the root and puts each source name in front,
            // except "." and the one for TARGETDIR. For a chain TARGETDIR, App, Bin with source
            // names App and Bin, the file x.dll gives App\Bin\x.dll. A null row gives just the
            // file name.
            while (directoryRow != null)
            {
                // if source[1:1] and target[2:2] as 2 contexts exists then use source as .DEFAULT then target scenriao
                // merignal rows can't be determined with a regex match such as in the above scenario.
                var sourceDir = DbFileNameUtils.GetSourceName(directoryRow["DefaultDir"].ValueAsString(), false);
                var directoryKey = directoryRow["Directory"].ValueAsString();

                if (sourceDir != null && sourceDir != "." && directoryKey != "TARGETDIR")
                {
                    sourcePath = Path.Combine(sourceDir, sourcePath);
                }

                directoryRow = context.DirectoryTable.FindRows().Where("Directory", directoryRow["Directory_Parent"].ValueAsString())
                    .GetSingleResult();
            }

            if (file != null)
            {
                sourcePath = Path.Combine(sourcePath, file.FileName);
            }

            return sourcePath;
        }

        private string GetFullFilePath(string itemPath)
        {
            if (itemPath.IsNotEmpty())
            {
                var targetPath = Environment.ExpandEnvironmentVariables(itemPath);
                // Quoted text yields the first quoted part, and it is used only if it is a rooted
                // path.
                if (targetPath.StartsWith("\""))
                {
                    // "C:\Program Files\My Application\MyApp.exe" Arg1 "Arg 2"
                    var matches = Regex.Matches(targetPath, FilePathInQuotesOrWithoutQuotesPattern);
                    if (matches.Count > 0)
                    {
                        // C:\Program Files\My Application\MyApp.exe
                        var filePath = matches[0].Value.SafeToString().Trim('"');
                        if (filePath.IsPathRooted())
                        {
                            return DbFileNameUtils.ExpandAndHandlePathsWithoutExtensions(filePath);
                        }
                    }
                }
                else
                {
                    // Unquoted text is split on whitespace. The first rooted token that expands to
                    // a non-empty path is returned.
                    foreach (var item in targetPath.Split())
                    {
                        if (item.IsPathRooted())
                        {
                            targetPath = DbFileNameUtils.ExpandAndHandlePathsWithoutExtensions(item.SafeToString());
                            if (targetPath.IsNotEmpty())
                            {
                                return targetPath;
                            }
                        }
                    }
                }
            }

            // When no rooted path is found, the input comes back without environment expansion.
            return itemPath;
        }
        /// <summary>
        /// File, section and key triple that IsTrueIniFile uses to find a key repeated within a
        /// section.
        /// </summary>
        private class IniFileObject
        {
            public string FileName { get; set; }
            public string Section { get; set; }
            public string Key { get; set; }
        }

        /// <summary>
        /// AddFiles only tells Error apart from the other two values.
        /// </summary>
        private enum FileCopyInfo
        {
            New = 0,
            Overwrite = 1,
            Error = 2
        }

        private bool IsTrueIniFile(FileItem item)
        {
            // Accepts an .ini only if it reads as text and every non-blank line is either a
            // section header or key=value with a non-empty key inside a section. No key may repeat
            // within a section, and at least one pair must exist. A comment line such as ; note
            // matches neither pattern, so that file is imported as a regular file.
            var itemFileName = item.FileName;
            if (!itemFileName.EndsWith(".ini", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            try
            {
                var content = File.ReadAllLines(item.Path.PathOnDisk);
                var fileName = item.FileName;
                if (content.IsEmpty())
                {
                    return false;
                }
                var currentSection = string.Empty;

                var iniList = new List<IniFileObject>();
                foreach (var line in content)
                {
                    if (line.Trim().IsNotEmpty())
                    {
                        var regReplaceString = string.Empty;
                        var regExSecString = @"^\[.+\]$";
                        var regExPairString = @".+\=.+";

                        var matchSec = Regex.Match(line, regExSecString, RegexOptions.IgnoreCase);
                        var matchPair = Regex.Match(line, regExPairString, RegexOptions.IgnoreCase);
                        var lineWithoutWhitespace = Rgx.Replace(line, regReplaceString);

                        // A line that is neither a section header nor a key=value pair rejects the
                        // whole file.
                        if (!matchSec.Success && !matchPair.Success && lineWithoutWhitespace.Length > 0) { return false; }

                        if (line.StartsWith("[") && line.EndsWith("]") && !line.Contains("="))
                        {
                            currentSection = line.Substring(1, line.Length - 2);
                        }

                        //Line not within a section.
                        if (currentSection == string.Empty) { return false; }

                        if (line.Contains("=") && currentSection != string.Empty)
                        {
                            var keyAndValue = line.Split(new string[] { "=" }, StringSplitOptions.None);
                            var currentKey = keyAndValue[0];

                            if (currentKey.IsEmpty())
                            {
                                return false;
                            }

                            // A repeated key within the same section rejects the file rather than
                            // just skipping the line.
                            if (iniList.Where(x => x.FileName == fileName).Where(row => row.Section == currentSection).Where(row => row.Key == currentKey).Any())
                            {
                                //Malformed line - duplicate property.
                                return false;
                            }
                            iniList.Add(new IniFileObject { FileName = fileName, Section = currentSection, Key = currentKey });
                        }
                    }
                }

                if (iniList.IsNotEmpty()) { return true; }

            }
            catch
            {
                //ini is not readable as text
                return false;
            }

            return false;
        }

        private bool IsShortcut(FileItem fileItem)
        {
            // A .lnk counts as a shortcut only if an advertised target or a WSH target path can be
            // read. Any other .lnk is imported as a regular file.
            if (fileItem.FileName.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
            {
                var advertisedShortcutTarget = MsiDatabaseUtils.GetAdvertisedShortcutTarget(fileItem.Path.PathOnDisk);
                var targetFile = GetShortcutTargetFile(fileItem.Path.PathOnDisk);
                return advertisedShortcutTarget.IsNotEmpty() ||
                       (targetFile != null && targetFile.TargetPath.IsNotEmpty());
            }

            return false;
        }        
    }
}
