/*
 * Turns a tree of files and folders chosen for import into rows of a Windows Installer database
 * held in a BuilderContext. Build first walks every root of the FileImportTree and only queues
 * work: one action per directory to add, per group of files, per shortcut and per ini file, and it
 * counts each kind for progress. It then runs the queues in a fixed order: directories, files,
 * shortcuts, ini files. Each later step finds keys that the earlier ones registered in the
 * context. Afterwards it aligns the Media table and File sequences with the sequence numbers used.
 * It also sets root drive properties. Components, features, CreateFolder, Registry and RemoveFile
 * rows are created along the way, with keys made unique by the context's generators.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.Package;
using SelraTix.Tpw.Interop;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SelraTix.Msi.Builder
{
    /// <summary>
    /// Runs as one build operation whose result is the context's FileImportResult. It reads and
    /// writes many tables on the shared BuilderContext, including its sequence counters and its
    /// maps from paths to registered rows.
    /// </summary>
    internal class ImportFilesOperation : IMsiBuildOperation<FileImportResult>
    {
        /// <summary>
        /// Outcome of CopyFile. AddFiles only tests for Error, so New and Overwrite lead to the
        /// same handling.
        /// </summary>
        private enum FileCopyInfo
        {
            New = 0,
            Overwrite = 1,
            Error = 2
        }

        /// <summary>
        /// ParseFileAttributes adds at most one of these two flags: the non-compressed one for
        /// per-MSI cabinet builds, otherwise the compressed one unless the image type is already
        /// compressed.
        /// </summary>
        private const int FileAttributeCompressed = 0x4000;
        private const int FileAttributeNonCompressed = 0x2000;
        /// <summary>
        /// Matches the first run of text between double quotes, quotes included. GetFullFilePath
        /// trims the quotes from the first match.
        /// </summary>
        private const string FilePathInQuotesOrWithoutQuotesPattern = "\"([^\"]*)\"";

        /// <summary>
        /// Used only by ConvertPaths, which gives it the context's file and directory key lookups.
        /// </summary>
        private readonly PathToKeySearchService _pathToKeySearchService = new PathToKeySearchService();

        /// <summary>
        /// Extensions are compared without regard to case. A Font row is added only for such a file
        /// whose directory key is exactly FontsFolder.
        /// </summary>
        private static readonly HashSet<string> FontExtensions =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                ".ttf",
                ".otf",
                ".compositefont",
                ".fon",
                ".ttc"
            };

        /// <summary>
        /// Maps each supported ini action to the integer stored in the IniFile table's Action
        /// column. Any action missing from this map makes the indexer in AddIniFile throw
        /// KeyNotFoundException.
        /// </summary>
        private static readonly IDictionary<MsiIniFileValueAction, int> ActionToDatabaseAction =
            new ReadOnlyDictionary<MsiIniFileValueAction, int>(
                new Dictionary<MsiIniFileValueAction, int>
                {
                    { MsiIniFileValueAction.CreateOrUpdate, 0x0 },
                    { MsiIniFileValueAction.Create, 0x1 },
                    { MsiIniFileValueAction.CreateOrAppend, 0x3 }
                });

        /// <summary>
        /// Work is queued during the walk and run only afterwards. This way every directory row
        /// exists before any file looks up its directory key, and every file row exists before a
        /// shortcut or ini file looks for its target file.
        /// </summary>
        public FileImportResult Build(BuilderContext context)
        {
            context.ProgressCallback?.SetMessage("Analyzing directories and files...");

            // Building the tree already reports errors and whether the public folder was touched;
            // both are copied into the context before anything else runs.
            var fileImportTree = new FileImportTree(context.Package, context.FileImportSettings);
            context.IsPublicFolderModified = fileImportTree.IsPublicFolderModified;
            fileImportTree.Errors.ForEach(context.FileImportResultBuilder.RegisterError);

            // Both counters start at the same value. InitMediaOrUpdateSequences later reads any
            // growth of LastSequence beyond StartSequence as sequence numbers taken by this
            // import.
            context.StartSequence = GetStartSequence(context);
            context.LastSequence = context.StartSequence;
            // Must run before any queued action, because AddComponent falls back to
            // context.Feature when no feature is given.
            InitDefaultFeature(context);

            fileImportTree.Roots.ForEach(
                root =>
                {
                    root.WalkTreeDownWithAction(
                        node =>
                        {
                            // This check runs during the walk, before any queued directory is
                            // added. It therefore sees only rows that were in the table or
                            // registered before the import began.
                            if (CanAddDirectory(context, node))
                            {
                                context.AddDirectoriesQueue.Add(
                                    () => AddDirectory(node, context));
                                // Increments the count by one; the assignment back to the same
                                // property does not change the result.
                                context.TotalDirectories = ++context.TotalDirectories;
                            }

                            var filesUnderNode = new List<FileItem>();

                            foreach (FileItem item in node.Items)
                            {
                                // A .lnk file becomes a shortcut only when shortcut handling is on
                                // and IsShortcut resolves a target for it. Any other .lnk is
                                // imported as an ordinary file.
                                if (context.FileImportSettings.HandleShortcuts && IsShortcut(item))
                                {
                                    // The foreach variable is fresh on each iteration, so each
                                    // queued lambda keeps its own item.
                                    context.AddShortcutsQueue.Add(
                                        () => AddShortcut(node, item, context));
                                    context.TotalShortcuts = ++context.TotalShortcuts;
                                }
                                else
                                {
                                    filesUnderNode.Add(item);
                                    context.TotalFiles = ++context.TotalFiles;
                                }
                            }

                            // One AddFiles action per node gets all of the node's non-shortcut
                            // files, so grouping into components happens per directory.
                            if (filesUnderNode.IsNotEmpty())
                            {
                                context.AddFilesQueue.Add(
                                    () => AddFiles(node, filesUnderNode, context));
                            }

                            // Shortcuts attached to the node, rather than found as .lnk files, are
                            // queued through the same AddShortcut overload the .lnk path ends in.
                            if (context.FileImportSettings.HandleShortcuts &&
                                node.Shortcuts.IsNotEmpty())
                            {
                                foreach (Shortcut shortcut in node.Shortcuts)
                                {
                                    context.AddShortcutsQueue.Add(
                                        () => AddShortcut(shortcut, context));
                                    context.TotalShortcuts = ++context.TotalShortcuts;
                                }
                            }

                            // Each ini file gets its own action and counts once for progress.
                            // AddIniFile itself reports progress once per value written.
                            if (context.FileImportSettings.HandleIniFiles &&
                                node.IniFiles.IsNotEmpty())
                            {
                                foreach (MsiIniFile iniFile in node.IniFiles)
                                {
                                    context.AddIniFilesQueue.Add(
                                        () => AddIniFile(iniFile, context));
                                    context.TotalIniFiles = ++context.TotalIniFiles;
                                }
                            }
                        });
                });

            // Each phase is skipped when its queue is empty, so its progress message never
            // appears.
            if (context.AddDirectoriesQueue.IsNotEmpty())
            {
                context.ProgressCallback?.AddTotal(context.TotalDirectories);
                context.ProgressCallback?.SetMessage("Adding directories...");
                context.AddDirectoriesQueue.ForEach(x => x());
                context.ProgressCallback?.Complete();
            }

            if (context.AddFilesQueue.IsNotEmpty())
            {
                // Progress is reset between phases, so each phase reports against its own total
                // rather than a running sum.
                context.ProgressCallback?.Reset();
                context.ProgressCallback?.AddTotal(context.TotalFiles);
                context.ProgressCallback?.SetMessage("Adding files...");
                context.AddFilesQueue.ForEach(x => x());
                context.ProgressCallback?.Complete();
            }

            if (context.AddShortcutsQueue.IsNotEmpty())
            {
                context.ProgressCallback?.Reset();
                context.ProgressCallback?.AddTotal(context.TotalShortcuts);
                context.ProgressCallback?.SetMessage("Adding shortcuts...");
                context.AddShortcutsQueue.ForEach(x => x());
                context.ProgressCallback?.Complete();
            }

            if (context.AddIniFilesQueue.IsNotEmpty())
            {
                context.ProgressCallback?.Reset();
                context.ProgressCallback?.AddTotal(context.TotalIniFiles);
                context.ProgressCallback?.SetMessage("Adding ini files...");
                context.AddIniFilesQueue.ForEach(x => x());
                context.ProgressCallback?.Complete();
            }

            // Read only after all queues ran, since the queued actions fill the added and updated
            // lists.
            FileImportResult fileImportResult = context.FileImportResult;

            context.ProgressCallback?.Reset();
            context.ProgressCallback?.SetMessage("Updating Media table...");
            // Updated files are passed in with the added ones because both were given fresh
            // sequences. This keeps them out of the shift applied to the remaining File rows.
            InitMediaOrUpdateSequences(
                context,
                fileImportResult.AddedFiles.Concat(fileImportResult.UpdatedFiles).ToList());

            // Root drive properties are only written when something was imported and the package
            // has an install directory.
            if (fileImportTree.Roots.IsNotEmpty() &&
                context.Package.InstallDir.IsNotEmpty())
            {
                context.ProgressCallback?.Reset();
                context.ProgressCallback?.SetMessage("Configuring root drives...");
                ConfigureRootDrives(
                    context,
                    fileImportTree.Roots);
            }

            return fileImportResult;
        }

        /// <summary>
        /// Creates and adds a default Feature row when the table is empty. Otherwise it takes the
        /// main feature key that MsiDatabaseUtils picks from the Feature and FeatureComponents
        /// tables.
        /// </summary>
        private void InitDefaultFeature(BuilderContext context)
        {
            if (context.FeatureTable.Rows.IsEmpty())
            {
                MsiDataRow featureRow =
                    MsiDatabaseUtils.InitDefaultFeatureRow(context.FeatureTable);

                context.FeatureTable.AddRow(featureRow);
                context.Feature = featureRow["Feature"].ValueAsString();
            }
            else
            {
                context.Feature =
                    MsiDatabaseUtils.GetMainFeatureKey(
                        context.FeatureTable,
                        context.FeatureComponentTable);
            }
        }

        /// <summary>
        /// Chooses the highest sequence already in use, from the first source that has data. That
        /// is the LastSequence of the Media row for this package's cabinet, else the largest
        /// LastSequence over all Media rows, else the largest File Sequence, else 0. Example: no
        /// row for the cabinet and Media rows ending at 5 and 12 give 12. Max is never called on an
        /// empty set because each branch checks for rows first.
        /// </summary>
        private int GetStartSequence(BuilderContext context)
        {
            MsiDataRow mediaRow = FindMediaRowByCabinetName(
                context.MediaTable,
                context.Package.CabName);

            int startSequence = 0;

            if (mediaRow != null)
            {
                startSequence = mediaRow["LastSequence"].Value.ToInt();
            }
            else if (context.MediaTable.Rows.IsNotEmpty())
            {
                startSequence =
                    context.MediaTable.Rows.Select(
                        row => row["LastSequence"].Value.ToInt()).Max();
            }
            else if (context.FileTable.Rows.IsNotEmpty())
            {
                startSequence =
                    context.FileTable.Rows.Select(row => row["Sequence"].Value.ToInt()).Max();
            }

            return startSequence;
        }

        /// <summary>
        /// Adds or reuses the Directory row for one tree node and registers it under the node's
        /// target path. Root nodes are drives: the drive holding the system directory maps to the
        /// predefined TARGETDIR, and any other drive gets a generated key under TARGETDIR. Other
        /// nodes use a predefined directory when their path has one. Otherwise they get a new row
        /// whose parent key is looked up by the parent node's path, which needs the parent to have
        /// been registered earlier.
        /// </summary>
        private void AddDirectory(DirectoryNode directoryNode, BuilderContext context)
        {
            PredefinedDirectory predefinedDirectory;

            if (directoryNode.Parent == null)
            {
                // The root of the system directory's path, in the form a root node's DirectoryName
                // is compared with, for example "C:\".
                string systemRoot = Path.GetPathRoot(Path.SystemDirectory);

                if (string.Equals(directoryNode.DirectoryName, systemRoot, StringComparison.OrdinalIgnoreCase))
                {
                    predefinedDirectory = PredefinedDirectoryConfig.Default.GetDirectory("TARGETDIR");
                }
                else 
                { 
                    // The key is made unique within the Directory column from the upper-cased
                    // drive name plus the given suffix. DefaultDir "." below puts the drive row at
                    // the same place as TARGETDIR until a property with this key redirects it (see
                    // ConfigureRootDrives).
                    var driveKey = MsiDatabaseUtils.GenerateUniqueKey(
                            context.DirectoryTable, "Directory", directoryNode.DirectoryName.ToUpper(), "_DRIVE");

                    predefinedDirectory = new PredefinedDirectory
                    {
                        Directory = driveKey,
                        Parent = "TARGETDIR",
                        DefaultDir = "."
                    };
                }
            }
            else
            {
                predefinedDirectory =
                    context.GetPredefinedDirectory(directoryNode.Path.TargetPath);
            }

            if (predefinedDirectory != null)
            {
                MsiDataRow directoryRow =
                    context.DirectoryTable.FindRows().
                        Where("Directory", predefinedDirectory.Directory).GetSingleResult();

                // Parents are filled in only when the row is new, since an existing row is assumed
                // to already sit in a complete chain.
                if (directoryRow == null)
                {
                    directoryRow = AddDirectory(
                        context.DirectoryTable,
                        predefinedDirectory.Directory,
                        predefinedDirectory.Parent,
                        predefinedDirectory.DefaultDir);

                    context.RegisterAddedDirectory(directoryNode.Path.TargetPath, directoryRow);

                    TryAddMissingPredefinedDirectoryParent(context, directoryRow);
                }
                else if (directoryNode.Parent == null)
                {
                    // An existing drive row is registered for this root only when nothing is
                    // registered yet under the drive name, so an earlier mapping is left alone.
                    ICollection<MsiDataRow> conflictingRows = context.FindDirectoryRows(directoryNode.DirectoryName);

                    if (conflictingRows.IsEmpty())
                    {
                        context.RegisterAddedDirectory(directoryNode.Path.TargetPath, directoryRow);
                    }
                }

                // Runs whether the row was just added or already existed, so INSTALLDIR can hang
                // under a predefined folder that was in the database before.
                TryAddInstallDirForPredefinedDir(context, predefinedDirectory.Directory, directoryNode.Path.TargetPath);
            }
            else
            {
                string systemFolderKey;

                // The comparison ignores trailing backslashes but not case: "C:\App\" matches an
                // InstallDir of "C:\App", while "c:\app" does not.
                if (!string.IsNullOrEmpty(context.Package.InstallDir) &&
                    directoryNode.Path.TargetPath.TrimEnd('\\').Equals(context.Package.InstallDir.TrimEnd('\\')))
                {
                    systemFolderKey = "INSTALLDIR";
                }
                else
                {
                    systemFolderKey = context.DirectoryUCVG.GenerateUniqueFor(directoryNode.DirectoryName);
                }

                string parentDirKey = context.FindDirectoryKey(directoryNode.Parent.Path.TargetPath);
                string formattedDirName =
                    DbFileNameUtils.FormatFileName(
                        directoryNode.DirectoryName,
                        context.DirectoryShortNameGenerator);

                MsiDataRow newDirectoryRow = AddDirectory(
                    context.DirectoryTable,
                    systemFolderKey,
                    parentDirKey,
                    formattedDirName);

                context.RegisterAddedDirectory(directoryNode.Path.TargetPath, newDirectoryRow);

                // && binds tighter than ||. The three per-user path tests apply only together with
                // HandlePerUserFiles, while any path under CommonProgramsFolder qualifies on its
                // own, whatever the setting.
                if (context.FileImportSettings.HandlePerUserFiles &&
                    directoryNode.Path.TargetPath.StartsWith(WindowsFolders.UsersFolder, StringComparison.OrdinalIgnoreCase) &&
                        !directoryNode.Path.TargetPath.StartsWith(WindowsFolders.UsersPublicFolder, StringComparison.OrdinalIgnoreCase) &&
                        !directoryNode.Path.TargetPath.Equals(WindowsFolders.UsersDefaultFolder, StringComparison.OrdinalIgnoreCase) ||
                    directoryNode.Path.TargetPath.StartsWith(WindowsFolders.CommonProgramsFolder, StringComparison.OrdinalIgnoreCase))
                {
                    // The component goes under TARGETDIR with no feature given, so it joins the
                    // default feature through AddComponent.
                    string removeFileComponent = AddComponent(
                        context,
                        "RemoveFile",
                        "TARGETDIR",
                        null)["Component"].ValueAsString();

                    // No FileName is set, so the row names the folder held in DirProperty itself.
                    // InstallMode 2 is the Windows Installer value for acting on uninstall.
                    MsiDataRow removeFileRow = context.RemoveFileTable.CreateRow();

                    string removeFileKey =
                        context.RemoveFileUCVG.GenerateUniqueFor("RemoveFile_1");

                    removeFileRow["FileKey"].Value =
                        removeFileKey;
                    removeFileRow["Component_"].Value =
                        removeFileComponent;
                    removeFileRow["DirProperty"].Value =
                        systemFolderKey;
                    removeFileRow["InstallMode"].Value =
                        2;
                    context.RemoveFileTable.AddRow(removeFileRow);
                }

                // A node counts as empty when it has no children, items or shortcuts. Ini files on
                // the node do not make it non-empty.
                bool isEmptyNode = directoryNode.Children.IsEmpty() &&
                                        directoryNode.Items.IsEmpty() &&
                                        directoryNode.Shortcuts.IsEmpty();

                if (isEmptyNode)
                {
                    // The directory key also serves as the suggested component name. The
                    // CreateFolder row then makes the installer create the folder even though no
                    // file goes into it.
                    string emptyDirCompKey =
                        CreateComponentForPath(
                            context,
                            directoryNode.Path.TargetPath,
                            systemFolderKey,
                            systemFolderKey)["Component"].ValueAsString();

                    AddCreateFolder(context, systemFolderKey, emptyDirCompKey);
                }
            }
            // Counted once per directory action, in both the predefined and the regular branch.
            context.ProgressCallback?.AddProcessed();
        }

        /// <summary>
        /// Recursively adds the chain of predefined parents above a newly added predefined row. It
        /// stops at an empty parent key, a parent already in the table, or a parent key with no
        /// predefined entry. Each added parent is registered under every path that
        /// context.GetDirectoryPath gives for it.
        /// </summary>
        private void TryAddMissingPredefinedDirectoryParent(BuilderContext context, MsiDataRow recentlyAddedRow)
        {
            var parentDirKey = recentlyAddedRow["Directory_Parent"].ValueAsString();

            if (parentDirKey.IsEmpty())
            {
                return;
            }

            var parentRow = context.DirectoryTable.FindRows().Where("Directory", parentDirKey).GetSingleResult();

            if (parentRow != null)
            {
                return;
            }

            var parentPredefinedDir = PredefinedDirectoryConfig.Default.GetDirectory(parentDirKey);

            if (parentPredefinedDir == null)
            {
                return;
            }

            parentRow = AddDirectory(context.DirectoryTable,
                parentPredefinedDir.Directory, parentPredefinedDir.Parent, parentPredefinedDir.DefaultDir);

            context.GetDirectoryPath(parentRow).ForEach(path =>
            {
                context.RegisterAddedDirectory(path, parentRow);
            });

            TryAddMissingPredefinedDirectoryParent(context, parentRow);
        }

        /// <summary>
        /// Roots are always queued, and AddDirectory handles an existing drive row. Other nodes are
        /// skipped when rows are already registered for their path or when the helper finds them to
        /// be only an empty parent of predefined folders.
        /// </summary>
        private bool CanAddDirectory(BuilderContext context, DirectoryNode directoryNode)
        {
            if (directoryNode.Parent == null)
            {
                return true;
            }

            ICollection<MsiDataRow> existingRows = context.FindDirectoryRows(directoryNode.Path.TargetPath);

            return existingRows.IsEmpty() && NotAnEmptyParentOfOtherPredefinedDir(context, directoryNode);
        }

        /// <summary>
        /// Returns true when the node is itself predefined, because then nothing below runs and the
        /// count stays 0. Otherwise it walks the subtree and counts predefined descendants. Nodes
        /// outside the latest predefined match report whether they hold files or are leaves.
        /// Example: a node with no files whose only child is predefined gives count 1 with both
        /// flags false, so it returns false and is not added.
        /// </summary>
        private bool NotAnEmptyParentOfOtherPredefinedDir(BuilderContext context, DirectoryNode directoryNode)
        {
            int childPredefinedDirCountUnderPath = 0;

            bool hasFilesBeforeHittingChildPredefinedDir = false;
            bool hasEmptyDirBeforeHittingChildPredefinedDir = false;

            string lastPredefinedDirectoryMatch = null;

            if (context.GetPredefinedDirectory(directoryNode.Path.TargetPath) == null)
            {
                hasFilesBeforeHittingChildPredefinedDir |= directoryNode.Items.IsNotEmpty();

                directoryNode.WalkTreeDownWithAction(node =>
                {
                    if (context.GetPredefinedDirectory(node.Path.TargetPath) != null)
                    {
                        childPredefinedDirCountUnderPath++;
                        lastPredefinedDirectoryMatch = node.Path.TargetPath;
                    }

                    // Nodes under the most recently matched predefined path are ignored, so files
                    // inside a predefined folder do not count as files of this node.
                    if (lastPredefinedDirectoryMatch == null ||
                        !node.Path.TargetPath.StartsWith(lastPredefinedDirectoryMatch, StringComparison.OrdinalIgnoreCase))
                    {
                        hasFilesBeforeHittingChildPredefinedDir |= node.Items.IsNotEmpty();
                        hasEmptyDirBeforeHittingChildPredefinedDir |= node.Children.IsEmpty();
                    }
                });
            }

            // The node is kept when it holds files or an empty leaf outside any predefined
            // descendant, or when it has no predefined descendants at all.
            return hasFilesBeforeHittingChildPredefinedDir |
                   hasEmptyDirBeforeHittingChildPredefinedDir || childPredefinedDirCountUnderPath == 0;
        }

        /// <summary>
        /// Creates and adds a Directory row without checking for an existing key; callers either
        /// look the key up first or generate a unique one.
        /// </summary>
        private MsiDataRow AddDirectory(
            MsiDataTable dirTable, string key, string parentDir, string defaultDir)
        {
            MsiDataRow directoryRow = dirTable.CreateRow();
            directoryRow["Directory"].Value = key;
            directoryRow["Directory_Parent"].Value = parentDir;
            directoryRow["DefaultDir"].Value = defaultDir;
            dirTable.AddRow(directoryRow);
            return directoryRow;
        }

        /// <summary>
        /// Adds a CreateFolder row only when no row with the same directory and component exists,
        /// so repeated calls for the same pair add nothing.
        /// </summary>
        private void AddCreateFolder(BuilderContext context, string createdDirectoryKey, string componentKey)
        {
            MsiDataRow createFolderRow =
                context.CreateFolderTable.FindRows().Where("Directory_", createdDirectoryKey).
                    Where("Component_", componentKey).GetSingleResult();

            if (createFolderRow == null)
            {
                MsiDataTable createFolderTable = context.CreateFolderTable;
                MsiDataRow emptyDirCreateFolderRow = createFolderTable.CreateRow();
                emptyDirCreateFolderRow["Directory_"].Value = createdDirectoryKey;
                emptyDirCreateFolderRow["Component_"].Value = componentKey;
                createFolderTable.AddRow(emptyDirCreateFolderRow);
            }
        }

        /// <summary>
        /// Sorts the node's files into groups that each share one component. When the
        /// SingleComponent setting names a component already in the table, every file goes into
        /// that component. Otherwise each file whose name ends with one of the single-component
        /// extensions gets its own group, and the rest share one group.
        /// </summary>
        private void AddFiles(DirectoryNode node, ICollection<FileItem> files, BuilderContext context)
        {
            bool isSingleComponentAlreadyPresent = context.FileImportSettings.SingleComponent.IsNotEmpty() &&
                                 context.ComponentTable.FindRows().Where(
                                    "Component",
                                    context.FileImportSettings.SingleComponent).GetSingleResult() != null;

            List<FileItem> singleCompFiles;
            List<FileItem> regularFiles;

            if (isSingleComponentAlreadyPresent)
            {
                singleCompFiles = new List<FileItem>();
                regularFiles = files.ToList();
            }
            else
            {
                // EndsWith is tested against the whole file name, not just what Path.GetExtension
                // returns.
                singleCompFiles = files.Where(
                    x => MsiDatabaseConstants.SingleComponentFileExtensions.Any(
                        y => Path.GetFileName(x.FileName).
                            EndsWith(y, StringComparison.OrdinalIgnoreCase))).ToList();
                // Except has set semantics, so a FileItem listed twice appears once in the regular
                // group.
                regularFiles = files.Except(singleCompFiles).ToList();
            }

            var splitFiles = new List<List<FileItem>>();

            if (singleCompFiles.IsNotEmpty())
            {
                splitFiles.AddRange(singleCompFiles.Select(x => new List<FileItem> { x }));
            }

            if (regularFiles.IsNotEmpty())
            {
                splitFiles.Add(regularFiles);
            }

            foreach (List<FileItem> files1 in splitFiles)
            {
                // Files are sorted in natural Explorer order, so "file2" comes before "file10".
                // This fixes which file is added first and so which file can become the key path.
                // shlwapi is Windows' own; elsewhere the same order comes from AlphanumericComparer.
                files1.Sort((x, y) => { return OperatingSystem.IsWindows() ? PInvoke.StrCmpLogicalW(x.FileName, y.FileName) : AlphanumericComparer.Default.Compare(x.FileName, y.FileName); });
                // Reset for each group, so every group except the existing single component builds
                // its own component.
                MsiDataRow sharedComponentRow = null;

                if (isSingleComponentAlreadyPresent)
                {
                    sharedComponentRow =
                        context.ComponentTable.FindRows().Where(
                            "Component",
                            context.FileImportSettings.SingleComponent).GetSingleResult();
                }

                var addedFileRows = new List<MsiDataRow>();

                foreach (FileItem file in files1)
                {
                    // The copy comes first. When it fails, the file gets no row and is not
                    // updated, but it still counts as processed.
                    FileCopyInfo copyInfo = CopyFile(context, node, file);
                    ICollection<MsiDataRow> existingRows = context.FindFileRows(file.Path.TargetPath);

                    // With UpdateExistingFiles on, a file whose target path already has File rows
                    // only gives those rows new sequence numbers. No new row is added.
                    if (copyInfo != FileCopyInfo.Error &&
                        context.FileImportSettings.UpdateExistingFiles &&
                        existingRows.IsNotEmpty())
                    {
                        existingRows.ForEach(
                            row =>
                            {
                                row["Sequence"].Value = context.NextSequence();
                                context.RegisterUpdatedFile(row);
                            });
                    }
                    else if (copyInfo != FileCopyInfo.Error)
                    {
                        if (!context.FileImportSettings.UpdateExistingFiles ||
                            existingRows.IsEmpty())
                        {
                            string directoryKey = context.FindDirectoryKey(node.Path.TargetPath);

                            // The group's component is created lazily, from the first file that
                            // gets a row. It is named after that file and placed in that file's
                            // feature, and the group's later files reuse it.
                            if (sharedComponentRow == null)
                            {
                                sharedComponentRow = CreateComponentForPath(
                                    context,
                                    file.Path.TargetPath,
                                    file.FileName,
                                    directoryKey,
                                    file.Path.Feature);
                            }

                            string componentKey = sharedComponentRow["Component"].ValueAsString();
                            // The last argument marks the file as non-compressed when cabinets are
                            // built per MSI.
                            MsiDataRow addedFileRow = AddFileRow(context, componentKey, file, context.CabBuildMethod == CabBuildMethod.PerMsi);
                            context.RegisterAddedFile(file.Path.TargetPath, addedFileRow);

                            if (directoryKey == "FontsFolder" && FontExtensions.Contains(Path.GetExtension(file.FileName)))
                            {
                                MsiDataRow fontRow = context.FontTable.CreateRow();
                                fontRow["File_"].Value = addedFileRow["File"].ValueAsString();
                                context.FontTable.AddRow(fontRow);
                            }

                            // Only files given new rows are collected, so updated files never
                            // become a key path here.
                            addedFileRows.Add(addedFileRow);
                        }
                    }

                    context.ProgressCallback?.AddProcessed();
                }

                // The first added file in sorted order becomes the key path, unless the component
                // already has one. This is the case for the per-user components
                // CreateComponentForPath gives a registry key path, and it can be the case for an
                // existing single component.
                MsiDataRow addedRow = addedFileRows.FirstOrDefault();

                if (addedRow != null &&
                    sharedComponentRow != null &&
                    sharedComponentRow["KeyPath"].Value == null)
                {
                    sharedComponentRow["KeyPath"].Value = addedRow["File"].ValueAsString();
                }
            }
        }

        /// <summary>
        /// Reads the .lnk into a Shortcut and hands it to the shared overload.
        /// </summary>
        private void AddShortcut(DirectoryNode node, FileItem fileItem, BuilderContext context)
        {
            Shortcut shortcut = ReadFileItemAsShortcut(node, fileItem);
            AddShortcut(shortcut, context);
        }

        /// <summary>
        /// Adds one Shortcut row. The target decides the component and Target value. A file
        /// imported in this build ties the shortcut to that file's component. A registered
        /// directory gets a new component in that folder. Another rooted path gets a component
        /// under TARGETDIR. Anything else is stored in a property and referenced by name.
        /// Arguments, working directory and icon are then filled in.
        /// </summary>
        private void AddShortcut(Shortcut shortcut, BuilderContext context)
        {
            string shortcutDirKey = context.FindDirectoryKey(shortcut.Location);
            string shortcutTarget = shortcut.Target;

            // The key is made unique in the Shortcut column from the shortcut's name and the
            // suffix.
            string shortcutKey = MsiDatabaseUtils.GenerateUniqueKey(
                context.ShortcutTable,
                "Shortcut",
                shortcut.Name,
                "_S");

            MsiDataRow shortcutRow = context.ShortcutTable.CreateRow();
            shortcutRow["Shortcut"].Value = shortcutKey;
            shortcutRow["Directory_"].Value = shortcutDirKey;
            shortcutRow["Name"].Value =
                DbFileNameUtils.FormatFileName(
                    shortcut.Name,
                    context.ShortcutShortNameGenerator);
            shortcutRow["Description"].Value = shortcut.Description;

            string targetFileKey = context.FindFileKey(shortcutTarget);
            string targetComponentKey = context.FindFileComponentKey(shortcutTarget);
            // The target path itself is looked up as a directory, so this key is set only when the
            // target is a registered folder.
            string targetFileDirKey = context.FindDirectoryKey(shortcutTarget);

            if (targetFileKey.IsNotEmpty() && targetComponentKey.IsNotEmpty())
            {
                MsiDataRow shortcutTargetFileComponent = context.ComponentTable.FindRows().
                    Where("Component", targetComponentKey).GetSingleResult();

                // Runs only when the target file is not its component's key path.
                if (shortcutTargetFileComponent["KeyPath"].ValueAsString() != targetFileKey)
                {
                    // shortcut target is a non key file within a component
                    if (!context.FileImportSettings.HandlePerUserFiles ||
                        !shortcutTarget.StartsWith(WindowsFolders.UsersFolder, StringComparison.OrdinalIgnoreCase) ||
                        shortcutTarget.StartsWith(WindowsFolders.UsersPublicFolder, StringComparison.OrdinalIgnoreCase) ||
                        shortcutTarget.Equals(WindowsFolders.UsersDefaultFolder, StringComparison.OrdinalIgnoreCase))
                    {
                        // create a component with the target file as key path and link the file to it
                        var oldComponentDir = shortcutTargetFileComponent["Directory_"].Value.SafeToString();
                        // The new component keeps the old component's directory, is named after
                        // the file key, and gets the file as key path. The file's row is then
                        // moved into it, so the shortcut's component is keyed by its own target.
                        shortcutTargetFileComponent = CreateComponentForPath(
                            context,
                            shortcutTarget,
                            targetFileKey,
                            oldComponentDir);
                        shortcutTargetFileComponent["KeyPath"].Value = targetFileKey;
                        context.FindFileRows(shortcutTarget).First(
                            )["Component_"].Value =
                            shortcutTargetFileComponent["Component"].Value;
                    }
                }

                // add shortcut to component target
                shortcutRow["Component_"].Value = shortcutTargetFileComponent["Component"].Value;

                // Non-.exe targets and per-user targets get a formatted "[#fileKey]" reference.
                // Other .exe targets get the feature that owns the component, which per Windows
                // Installer makes the shortcut an advertised one.
                if (!".exe".Equals(Path.GetExtension(shortcutTarget), StringComparison.OrdinalIgnoreCase) ||
                    (context.FileImportSettings.HandlePerUserFiles &&
                        shortcutTarget.StartsWith(WindowsFolders.UsersFolder, StringComparison.OrdinalIgnoreCase) &&
                        !shortcutTarget.StartsWith(WindowsFolders.UsersPublicFolder, StringComparison.OrdinalIgnoreCase) &&
                        !shortcutTarget.Equals(WindowsFolders.UsersDefaultFolder, StringComparison.OrdinalIgnoreCase)))
                {
                    shortcutRow["Target"].Value = "[#" + targetFileKey + "]";
                }
                else
                {
                    MsiDataRow shortcutTargetFileFeatureComponent = context.FeatureComponentTable.FindRows().
                        Where("Component_", shortcutTargetFileComponent["Component"].ValueAsString()).GetSingleResult();

                    shortcutRow["Target"].Value = shortcutTargetFileFeatureComponent["Feature_"].Value;
                }
            }
            else if (targetFileDirKey.IsNotEmpty())
            {
                // A directory target becomes a formatted "[dirKey]" reference. The new component
                // has no key path and lives in that directory.
                shortcutRow["Target"].Value = "[" + targetFileDirKey + "]";
                MsiDataRow componentRow = AddNullKeyPathComponent(
                    context,
                    targetFileDirKey,
                    targetFileDirKey);
                shortcutRow["Component_"].Value = componentRow["Component"].Value;
            }
            else if (shortcutTarget.IsPathRooted())
            {
                // Known file and directory paths inside the rooted target are replaced by
                // formatted references. The component has no feature argument, so it joins the
                // default feature.
                shortcutRow["Target"].Value = ConvertPaths(context, shortcutTarget);
                MsiDataRow newComponentRow = AddComponent(
                    context, "Shortcut", "TARGETDIR", null);
                shortcutRow["Component_"].Value = newComponentRow["Component"].Value;
            }
            else
            {
                MsiDataRow shortcutTargetPropertyRow = context.PropertyTable.CreateRow();
                // The suggested key is the string "SHORTCUTTARGET" with "1" appended;
                // GenerateUniqueKey keeps it unique when several such properties exist.
                string shortcutTargetPropertyKey = MsiDatabaseUtils.GenerateUniqueKey(
                    context.PropertyTable,
                    "Property",
                    "SHORTCUTTARGET" + 1);
                shortcutTargetPropertyRow["Property"].Value = shortcutTargetPropertyKey;
                shortcutTargetPropertyRow["Value"].Value = shortcutTarget;
                context.PropertyTable.AddRow(shortcutTargetPropertyRow);
                shortcutRow["Target"].Value = "[" + shortcutTargetPropertyKey + "]";
                // The property name doubles as the component's suggested key, and the component
                // sits under TARGETDIR with no CreateFolder row.
                MsiDataRow newComponentRow = AddNullKeyPathComponent(
                    context,
                    shortcutTargetPropertyKey,
                    "TARGETDIR");
                shortcutRow["Component_"].Value = newComponentRow["Component"].Value;
            }

            shortcutRow["Arguments"].Value = ConvertPaths(context, shortcut.Arguments);

            // GetFullFilePath expands environment variables and picks out a rooted path before the
            // directory lookup.
            string workingDirKey = context.FindDirectoryKey(GetFullFilePath(shortcut.WorkingDirectory));

            if (workingDirKey.IsNotEmpty())
            {
                shortcutRow["WkDir"].Value = workingDirKey;
            }
            else if (shortcut.WorkingDirectory.IsNotEmpty())
            {
                // Reached only when the expanded path is not a registered directory. A value
                // wrapped in percent signs is left as is and fixed at install time by a custom
                // action. That action gets the .lnk path, converted to a formatted string, and the
                // raw working directory. It runs only while the REMOVE property is unset.
                if (shortcut.WorkingDirectory.StartsWith("%") && shortcut.WorkingDirectory.EndsWith("%"))
                {
                    PredefinedActions.AddBinary("MP_FixShortcutWorkingDirectory.dll", context.BinaryTable);
                    PredefinedActions.AddPredefinedCustomAction(
                        context.CustomActionTable,
                        "MP_FixShortcutWorkingDirectory",
                        "MP_SetFixShortcutWorkingDirectory",
                        "MP_FixShortcutWorkingDirectory.dll",
                        "FixShortcutWorkingDirectory",
                        "shortcut=" + context.ConvertToFormatted(shortcut.Location + "\\" + shortcut.Name + ".lnk") + "|workingDirectory=" + shortcut.WorkingDirectory,
                        "NOT REMOVE",
                        4550);
                }
                else
                {
                    // Any other unregistered working directory is stored as a property. WkDir then
                    // names that property instead of a directory key.
                    MsiDataRow shortcutWorkingDirectoryPropertyRow = context.PropertyTable.CreateRow();
                    string shortcutWorkingDirectoryPropertyKey = MsiDatabaseUtils.GenerateUniqueKey(
                        context.PropertyTable,
                        "Property",
                        "SHORTCUTWKDIR" + 1);
                    shortcutWorkingDirectoryPropertyRow["Property"].Value = shortcutWorkingDirectoryPropertyKey;
                    shortcutWorkingDirectoryPropertyRow["Value"].Value = shortcut.WorkingDirectory;
                    context.PropertyTable.AddRow(shortcutWorkingDirectoryPropertyRow);
                    shortcutRow["WkDir"].Value = shortcutWorkingDirectoryPropertyKey;
                }
            }

            if (shortcut.Icon != null)
            {
                using (MemoryStream iconStream = shortcut.Icon.IconAsStream)
                {
                    // Icon names are made unique in the Icon table's Name column, ignoring case.
                    var iconUCVG = new UniqueColumnValueGenerator(context.IconTable, "Name", ".exe", caseInsensitive: true);

                    // The base for the icon key is the shortcut name with spaces removed. Example:
                    // "My Tool" gives "MyTool" before the uniqueness step.
                    string iconKey = shortcut.Name.Replace(" ", string.Empty);
                    iconKey = iconUCVG.GenerateUniqueFor(iconKey);

                    MsiDataRow iconRow = context.IconTable.CreateRow();
                    iconRow["Name"].Value = iconKey;
                    iconRow["Data"].Value = iconStream;
                    context.IconTable.AddRow(iconRow);

                    shortcutRow["Icon_"].Value = iconKey;
                }
            }

            // The row is added only after every column is set.
            context.ShortcutTable.AddRow(shortcutRow);
            context.ProgressCallback?.AddProcessed();
        }

        /// <summary>
        /// Builds a Shortcut from a .lnk file. An advertised target wins over the one the shell
        /// link reports. The name is the .lnk file name without extension, and the location is the
        /// node's target path. Arguments and working directory default to empty when the link
        /// cannot be read. The icon comes from the link's icon location, else from the target
        /// itself.
        /// </summary>
        private Shortcut ReadFileItemAsShortcut(DirectoryNode node, FileItem fileItem)
        {
            string advertisedShortcutTarget = MsiDatabaseUtils.GetAdvertisedShortcutTarget(fileItem.Path.SourcePath);
            IWshRuntimeLibrary.IWshShortcut nativeShortcutLink = GetShortcutTargetFile(fileItem.Path.SourcePath);
            var shortcut = new Shortcut();
            shortcut.Name = Path.GetFileNameWithoutExtension(fileItem.Path.TargetPath);
            shortcut.Target = advertisedShortcutTarget.IsNotEmpty() ? advertisedShortcutTarget : nativeShortcutLink?.TargetPath;
            shortcut.Location = node.Path.TargetPath;
            shortcut.Arguments = nativeShortcutLink?.Arguments ?? string.Empty;
            shortcut.WorkingDirectory = nativeShortcutLink?.WorkingDirectory ?? string.Empty;
            shortcut.Icon = (nativeShortcutLink != null ? IconSource.FromPath(nativeShortcutLink.IconLocation, false) : null) ?? IconSource.FromPath(shortcut.Target, false);
            return shortcut;
        }

        /// <summary>
        /// Writes one IniFile row per value in every section. The rows reuse the component of a
        /// file imported at the ini file's own target path when one exists. Otherwise they use a
        /// new component with no key path in that directory, whose attributes come from the
        /// directory chain.
        /// </summary>
        private void AddIniFile(MsiIniFile iniFile, BuilderContext context)
        {
            string directoryPath = Path.GetDirectoryName(iniFile.TargetPath);
            string fileName = Path.GetFileName(iniFile.TargetPath);
            string shortFileName = DbFileNameUtils.FormatFileName(fileName, context.IniFileShortNameGenerator);

            string directoryKey = context.FindDirectoryKey(directoryPath);

            string componentKey = context.FindFileComponentKey(iniFile.TargetPath);
            MsiDataRow componentRow = context.ComponentTable.FindRows().Where("Component", componentKey).GetSingleResult();

            if (componentRow == null)
            {
                componentRow = AddNullKeyPathComponent(context, fileName, directoryKey, iniFile.Feature);
                UpdateComponentAttributes(context, componentRow, directoryKey);
            }

            foreach (MsiIniFileSection section in iniFile.Sections)
            {
                foreach (MsiIniFileValue value in section.Values)
                {
                    MsiDataRow iniFileRow = context.IniFileTable.CreateRow();

                    // Each row's key is made unique from the file name, so values of the same file
                    // get distinct keys.
                    string iniFileRowKey = context.IniFileUCVG.GenerateUniqueFor(fileName);
                    iniFileRow["IniFile"].Value = iniFileRowKey;
                    iniFileRow["FileName"].Value = shortFileName;
                    iniFileRow["DirProperty"].Value = directoryKey;
                    iniFileRow["Section"].Value = section.Section;
                    // Brackets are escaped before ConvertPaths runs, so the brackets it inserts
                    // for path references stay active and are not escaped.
                    iniFileRow["Key"].Value = ConvertPaths(context, EscapeSquareBrackets(value.Key));

                    // A raw value is stored as given, without escaping or path conversion.
                    string valueValue = value.UseRawValue
                        ? value.Value
                        : ConvertPaths(context, EscapeSquareBrackets(value.Value));
                    iniFileRow["Value"].Value = valueValue;
                    iniFileRow["Action"].Value = ActionToDatabaseAction[value.Action];
                    iniFileRow["Component_"].Value = componentRow["Component"].Value;

                    context.IniFileTable.AddRow(iniFileRow);
                    context.ProgressCallback?.AddProcessed();
                }
            }
        }

        /// <summary>
        /// Escapes brackets so Windows Installer reads them as literal characters in a formatted
        /// field. Example: "a[b]" becomes "a[\[]b[\]]". Text without brackets is returned
        /// unchanged.
        /// </summary>
        private string EscapeSquareBrackets(string text)
        {
            if (text.Contains("[") || text.Contains("]"))
            {
                var stringBuilder = new StringBuilder();
                foreach (char currentCharacter in text)
                {
                    if (currentCharacter == '[')
                    {
                        stringBuilder.Append("[\\[]");
                    }
                    else if (currentCharacter == ']')
                    {
                        stringBuilder.Append(@"[\]]");
                    }
                    else
                    {
                        stringBuilder.Append(currentCharacter);
                    }
                }

                text = stringBuilder.ToString();
            }

            return text;
        }

        /// <summary>
        /// Replaces each path the search service finds with a formatted reference. Directories
        /// become "[key]", short paths "[!key]" and file paths "[#key]". Example: "C:\App\run.exe
        /// -x", with run.exe registered under key K, gives "[#K] -x". Results are applied in the
        /// order Search returns them, each over the text the previous replacements left.
        /// </summary>
        private string ConvertPaths(BuilderContext context, string text)
        {
            IEnumerable<PathToKeySearchResult> searchResult = _pathToKeySearchService.Search(
                text, context.FindFileKey, context.FindDirectoryKey);

            foreach (PathToKeySearchResult pathToKeySearchResult in searchResult)
            {
                if (pathToKeySearchResult.IsDirectory)
                {
                    // string.Replace swaps every occurrence of the path, not just the one the
                    // search reported.
                    text = text.Replace(pathToKeySearchResult.Path, "[" + pathToKeySearchResult.Key + "]");
                }
                else if (pathToKeySearchResult.IsShortPath)
                {
                    text = text.Replace(pathToKeySearchResult.Path, "[!" + pathToKeySearchResult.Key + "]");
                }
                else
                {
                    text = text.Replace(pathToKeySearchResult.Path, "[#" + pathToKeySearchResult.Key + "]");
                }
            }
            return text;
        }

        /// <summary>
        /// Creates a component for a path. Under the Users folder, but not Users\Public, and with
        /// per-user handling on, the component gets a per-user registry value as its key path.
        /// Otherwise its attributes come from the Permanent, 64-bit and shared-DLL lists along its
        /// directory chain. The trailing backslash in the tests means the Users folder itself does
        /// not count as per-user.
        /// </summary>
        private MsiDataRow CreateComponentForPath(
            BuilderContext context, string path, string possibleComponentName, string directoryKey, string feature = null)
        {
            // A formatted key that the installer resolves from the product name and version
            // properties.
            const string PerUserRegistryKey = "Software\\[ProductName]\\[ProductVersion]";

            if (path.StartsWith(WindowsFolders.UsersFolder + "\\", StringComparison.OrdinalIgnoreCase) &&
                !(path.StartsWith(WindowsFolders.UsersPublicFolder + "\\", StringComparison.OrdinalIgnoreCase)) &&
                context.FileImportSettings.HandlePerUserFiles)
            {
                MsiDataRow newComponentRow =
                    AddComponent(context, possibleComponentName, directoryKey, feature);
                string newComponentKey =
                    newComponentRow["Component"].ValueAsString();

                MsiDataRow keyPathRegistryRow =
                    context.RegistryTable.CreateRow();

                string keyPathRegistryRowKey =
                    context.RegistryUCVG.GenerateUniqueFor("Reg_1");

                keyPathRegistryRow["Registry"].Value =
                    keyPathRegistryRowKey;
                // Root 1 is the current-user hive in the Windows Installer Registry table.
                keyPathRegistryRow["Root"].Value =
                    1;
                keyPathRegistryRow["Key"].Value =
                    PerUserRegistryKey;
                // In the Registry table a leading "#" stores an integer, so each component writes
                // a DWORD of 1. The value is named after the component, so many components share
                // one key without clashing.
                keyPathRegistryRow["Value"].Value =
                    "#1";
                keyPathRegistryRow["Name"].Value =
                    newComponentKey;
                keyPathRegistryRow["Component_"].Value =
                    newComponentKey;

                context.RegistryTable.AddRow(keyPathRegistryRow);

                context.FileImportResultBuilder.RegisterRegistryModified();

                newComponentRow["KeyPath"].Value =
                    keyPathRegistryRowKey;
                // Attributes 4 tells Windows Installer that KeyPath names a Registry row rather
                // than a File row.
                newComponentRow["Attributes"].Value =
                    4;

                return newComponentRow;
            }
            else
            {
                MsiDataRow newComponentRow =
                    AddComponent(context, possibleComponentName, directoryKey, feature);

                UpdateComponentAttributes(context, newComponentRow, directoryKey);

                return newComponentRow;
            }
        }

        /// <summary>
        /// Creates a component without a key path and adds a CreateFolder row for its directory.
        /// TARGETDIR and SystemFolder are skipped, so those folders are never listed for creation.
        /// </summary>
        private MsiDataRow AddNullKeyPathComponent(
            BuilderContext context, string possibleComponentKey, string directoryKey, string feature = null)
        {
            MsiDataRow newComponentRow =
                AddComponent(context, possibleComponentKey, directoryKey, feature);

            string newComponentKey = newComponentRow["Component"].ValueAsString();

            if (!"TARGETDIR".Equals(directoryKey) && !"SystemFolder".Equals(directoryKey))
            {
                AddCreateFolder(context, directoryKey, newComponentKey);
            }

            return newComponentRow;
        }

        /// <summary>
        /// Adds a Component row and links it to a feature. A named feature that does not exist is
        /// created as a child of context.Feature, hidden (Display 0) at install level 3. An empty
        /// feature name means context.Feature itself. The component key is made unique from the
        /// suggestion, and each call gets a new upper-case, braced GUID.
        /// </summary>
        private MsiDataRow AddComponent(
            BuilderContext context, string possibleComponentKey, string directoryKey, string feature)
        {
            if (feature.IsNotEmpty())
            {
                MsiDataRow featureRow = context.FeatureTable.FindRows().
                    Where("Feature", feature).GetSingleResult();

                if (featureRow == null)
                {
                    featureRow = context.FeatureTable.CreateRow();
                    featureRow["Feature"].Value = feature;
                    featureRow["Feature_Parent"].Value = context.Feature;
                    featureRow["Title"].Value = feature;
                    featureRow["Description"].Value = feature;
                    featureRow["Display"].Value = 0;
                    featureRow["Level"].Value = 3;
                    featureRow["Attributes"].Value = 0;
                    context.FeatureTable.AddRow(featureRow);
                }
            }
            else
            {
                feature = context.Feature;
            }

            MsiDataRow newComponentRow = context.ComponentTable.CreateRow();
            string newComponentKey =
                context.ComponentUCVG.GenerateUniqueFor(possibleComponentKey);

            newComponentRow["Component"].Value =
                newComponentKey;
            newComponentRow["ComponentId"].Value =
                "{" + Guid.NewGuid().ToString().ToUpper() + "}";
            newComponentRow["Directory_"].Value =
                directoryKey;
            newComponentRow["Attributes"].Value =
                0;

            context.ComponentTable.AddRow(newComponentRow);

            // The FeatureComponents row is added only if the same pair is not linked already.
            if (context.FeatureComponentTable.FindRows().
                Where("Feature_", feature).
                    Where("Component_", newComponentKey).GetSingleResult() == null)
            {
                MsiDataRow featureComponentRow = context.FeatureComponentTable.CreateRow();
                featureComponentRow["Feature_"].Value =
                    feature;
                featureComponentRow["Component_"].Value =
                    newComponentKey;
                context.FeatureComponentTable.AddRow(featureComponentRow);
            }

            return newComponentRow;
        }

        /// <summary>
        /// Overwrites Attributes with the bits found, so any earlier value is dropped. A chain that
        /// touches none of the lists gives 0.
        /// </summary>
        private void UpdateComponentAttributes(BuilderContext context, MsiDataRow componentRow, string directoryKey)
        {
            int attrToAdd = 0;

            // The bits are gathered from the directory and every ancestor, so a file deep under a
            // 64-bit folder still gets 0x100. A folder matching several lists sets each bit once.
            // Example: 16 | 256 = 272.
            WalkDirectoryTreeUpWithAction(
                context.DirectoryTable,
                directoryKey,
                nextKey =>
                {
                    if (MsiDatabaseConstants.SystemFolders.Contains(nextKey))
                    {
                        attrToAdd |= (int)MsiComponentAttributes.Permanent;
                    }

                    if (MsiDatabaseConstants.X64Folders.Contains(nextKey))
                    {
                        attrToAdd |= (int)MsiComponentAttributes.Is64Bit;
                    }

                    if (MsiDatabaseConstants.SharedDllCountFolders.Contains(nextKey))
                    {
                        attrToAdd |= (int)MsiComponentAttributes.SharedDllRefCount;
                    }
                });

            componentRow["Attributes"].Value = attrToAdd;
        }

        /// <summary>
        /// Adds a File row keyed by a unique form of the file name. It takes the next sequence
        /// number from the context, and its version and language are read from the source file.
        /// </summary>
        private MsiDataRow AddFileRow(
            BuilderContext context, string componentKey, FileItem fileItem, bool isNonCompressed)
        {
            MsiDataRow fileRow = context.FileTable.CreateRow();

            fileRow["File"].Value =
                context.FileUCVG.GenerateUniqueFor(fileItem.FileName);
            fileRow["Component_"].Value =
                componentKey;
            fileRow["FileSize"].Value =
                fileItem.Size;
            fileRow["Version"].Value =
                MsiDatabaseUtils.GetFileVersion(fileItem.Path.SourcePath);
            fileRow["Language"].Value =
                MsiDatabaseUtils.GetFileLanguage(fileItem.Path.SourcePath);
            fileRow["Attributes"].Value =
                ParseFileAttributes(fileItem.Attributes, isNonCompressed);
            fileRow["Sequence"].Value =
                context.NextSequence();
            fileRow["FileName"].Value =
                DbFileNameUtils.FormatFileName(fileItem.FileName, context.FileShortNameGenerator);

            context.FileTable.AddRow(fileRow);

            return fileRow;
        }

        /// <summary>
        /// Runs only when this import used sequence numbers past the start. It creates or updates
        /// the Media row for the package's cabinet so that it ends at LastSequence. Other File rows
        /// and Media rows above the start are shifted up by the number of sequences used. Example:
        /// start 10, new files taking 11 to 13, LastSequence 13, offset 3. An older file at 11
        /// moves to 14, and another Media row ending at 20 moves to 23.
        /// </summary>
        private void InitMediaOrUpdateSequences(BuilderContext context, IEnumerable<MsiDataRow> addedAndModifiedFiles)
        {
            string cabName = context.Package.CabName;

            int originalSequence = context.StartSequence;

            int lastSequence = context.LastSequence;

            if (lastSequence > originalSequence)
            {
                var mediaRows = new List<MsiDataRow> { AddMediaRow(context.MediaTable, cabName, lastSequence) };

                // Added and updated files already hold their new numbers and are left out of the
                // shift.
                var remainingFileRows = context.FileTable.Rows.Where(x => x["Sequence"].Value.ToInt() > originalSequence).Except(addedAndModifiedFiles).ToList();
                // The Media row just set for this cabinet is left out, so it keeps LastSequence as
                // its end.
                var mediaRowsToFix = context.MediaTable.Rows.Where(x => x["LastSequence"].Value.ToInt() > originalSequence).Except(mediaRows).ToList();

                var offset = lastSequence - originalSequence;

                foreach (MsiDataRow fileRow in remainingFileRows)
                {
                    int sequence = fileRow["Sequence"].Value.ToInt();
                    fileRow["Sequence"].Value = sequence + offset;
                }

                foreach (MsiDataRow mediaRow in mediaRowsToFix)
                {
                    int oldLastSequence = Convert.ToInt32(mediaRow["LastSequence"].Value);
                    mediaRow["LastSequence"].Value = oldLastSequence + offset;
                }
            }
        }

        /// <summary>
        /// Returns the cabinet's Media row after setting its LastSequence, or a new row from
        /// MsiDatabaseUtils when none has that cabinet name.
        /// </summary>
        private MsiDataRow AddMediaRow(MsiDataTable mediaTable, string cabinetName, int lastSequence)
        {
            MsiDataRow existingMediaRow =
                FindMediaRowByCabinetName(mediaTable, cabinetName);

            if (existingMediaRow == null)
            {
                existingMediaRow =
                    MsiDatabaseUtils.InitMediaRow(mediaTable, cabinetName, lastSequence);
                mediaTable.AddRow(existingMediaRow);
            }
            else
            {
                existingMediaRow["LastSequence"].Value = lastSequence;
            }

            return existingMediaRow;
        }

        /// <summary>
        /// The cabinet name is compared with case. When several rows share it, the one with the
        /// lowest DiskId is returned, or null when none matches.
        /// </summary>
        private MsiDataRow FindMediaRowByCabinetName(MsiDataTable mediaTable, string cabinetName)
        {
            return mediaTable.Rows.
                Where(x => x["Cabinet"].ValueAsString().Equals(cabinetName)).
                    OrderBy(x => x["DiskId"].Value).FirstOrDefault();
        }

        /// <summary>
        /// Converts file system attributes into File table bits: read-only 1, hidden 2, system 4,
        /// plus a compression flag. Example: a read-only hidden file in a per-MSI build gives 1 + 2
        /// + 0x2000 = 8195. In a cabinet build whose image type is not compressed it gives 3 +
        /// 0x4000 = 16387. Without either flag the file follows the package's image type.
        /// </summary>
        private int ParseFileAttributes(FileAttributes attr, bool isNonCompressed)
        {
            int databaseAttr = 0;

            if (attr.HasFlag(FileAttributes.ReadOnly))
            {
                databaseAttr += 0x001;
            }

            if (attr.HasFlag(FileAttributes.Hidden))
            {
                databaseAttr += 0x002;
            }

            if (attr.HasFlag(FileAttributes.System))
            {
                databaseAttr += 0x004;
            }

            if (isNonCompressed)
            {
                databaseAttr += FileAttributeNonCompressed;
            }
            else if (!IsCompressedImageType())
            {
                databaseAttr += FileAttributeCompressed;
            }

            return databaseAttr;
        }

        private bool IsCompressedImageType()
        {
            // True when any listed image type has all its bits set in the summary information's
            // word count. It reads the database returned by MsiDatabaseManager on every call, so
            // once per file row.
            return (MsiDatabaseConstants.ComporessedImageType.OrderByDescending(x => x)).Any(
                imageType =>
                    (MsiDatabaseManager.GetDatabase().SummaryInfo.WordCount & imageType) == imageType);
        }

        /// <summary>
        /// The stack never holds more than one key, so this is a loop up the Directory_Parent
        /// chain. The action sees the starting key first, then each ancestor.
        /// </summary>
        private void WalkDirectoryTreeUpWithAction(
            MsiDataTable directoryTable, string directoryKey, Action<string> action)
        {
            var directoryKeys = new Stack<string>();
            directoryKeys.Push(directoryKey);

            // Each step pushes the parent key, and the walk ends when a key has no row, which
            // includes an empty parent key, or at a row whose parent is itself. A longer cycle in
            // Directory_Parent would never end.
            while (directoryKeys.Any())
            {
                directoryKey = directoryKeys.Pop();

                MsiDataRow directoryRow =
                    directoryTable.FindRows().Where("Directory", directoryKey).GetSingleResult();

                if (directoryRow != null)
                {
                    action(directoryKey);
                    string parentKey = directoryRow["Directory_Parent"].ValueAsString();
                    if (parentKey != directoryKey)
                        directoryKeys.Push(parentKey);
                }
            }
        }

        /// <summary>
        /// Opens a .lnk file through a COM shell object created from the given CLSID and cast to
        /// WshShell. IO and access errors give null, while other exceptions propagate.
        /// </summary>
        private IWshRuntimeLibrary.IWshShortcut GetShortcutTargetFile(string shortcutPath)
        {
            try
            {
                var shell = (IWshRuntimeLibrary.WshShell)(Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"))));
                return (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutPath);
            }
            catch (Exception e)
            when (e is IOException || e is UnauthorizedAccessException) { }
            return null;
        }

        /// <summary>
        /// Copies a source file to where the build expects it next to the MSI. For per-MSI cabinets
        /// that is the MSI's folder, by file name only. Otherwise it is the source-path layout
        /// built from the Directory table, with folders created as needed. An existing copy has its
        /// attributes reset first, so a read-only file can be overwritten.
        /// </summary>
        private FileCopyInfo CopyFile(BuilderContext context, DirectoryNode directoryNode, FileItem file)
        {
            try
            {
                string msiFileDir = Path.GetDirectoryName(MsiDatabaseManager.GetDatabase().MsiFilePath);

                string copyTargetPath;

                if (context.CabBuildMethod == CabBuildMethod.PerMsi)
                {
                    copyTargetPath = Path.Combine(msiFileDir, file.FileName);
                }
                else
                {
                    // Uses the first row registered for the node's path. Without one,
                    // GetMsiSourcePath starts from null and the file lands directly in the MSI
                    // folder.
                    var directoryRows = context.FindDirectoryRows(directoryNode.Path.TargetPath);
                    var directoryRow = directoryRows.FirstOrDefault();

                    string msiSourceDir = GetMsiSourcePath(context, directoryRow, file);
                    copyTargetPath = Path.Combine(msiFileDir, msiSourceDir);

                    string copyTargetDir = Path.GetDirectoryName(copyTargetPath);

                    if (!Directory.Exists(copyTargetDir))
                    {
                        Directory.CreateDirectory(copyTargetDir);
                    }
                }

                bool isOverWrite = File.Exists(copyTargetPath);

                if (isOverWrite)
                {
                    File.SetAttributes(copyTargetPath, FileAttributes.Normal);
                }

                // Sizes above int.MaxValue bytes are refused. This check comes after the attribute
                // reset, so a refused file may already have had an existing copy's attributes
                // cleared.
                if (file.Size > int.MaxValue)
                {
                    context.RegisterError("File exceeds 2GB MSI file size limitation. File must be installed using alternative methods.", file.Path.SourcePath);
                    return FileCopyInfo.Error;
                }
                else if (!file.Path.SourcePath.Equals(copyTargetPath, StringComparison.OrdinalIgnoreCase) || !File.Exists(file.Path.SourcePath))
                {
                    File.Copy(file.Path.SourcePath, copyTargetPath, true);

                    return isOverWrite ? FileCopyInfo.Overwrite : FileCopyInfo.New;
                }

                return isOverWrite ? FileCopyInfo.Overwrite : FileCopyInfo.New;
            }
            catch (Exception e)
            when (e is IOException || e is UnauthorizedAccessException) 
            {
                context.RegisterError(e.Message, file.Path.SourcePath);
                return FileCopyInfo.Error;
            }
        }

        /// <summary>
        /// Builds a relative source path by walking from a Directory row up to the root. It
        /// prepends each source name from DefaultDir, skipping missing names, "." and TARGETDIR.
        /// Example: a row whose source name is App, under a row whose source name is PFiles, under
        /// TARGETDIR, gives PFiles\App\name for a file. A null row gives just the file name.
        /// </summary>
        private string GetMsiSourcePath(BuilderContext context, MsiDataRow directoryRow, FileItem file = null)
        {
            var pathSegments = string.Empty;

            while (directoryRow != null)
            {
                var sourceName = DbFileNameUtils.GetSourceName(directoryRow["DefaultDir"].ValueAsString(), false);
                var directoryId = directoryRow["Directory"].ValueAsString();

                if (sourceName != null && sourceName != "." && directoryId != "TARGETDIR")
                {
                    pathSegments = Path.Combine(sourceName, pathSegments);
                }
                var parentKey = directoryRow["Directory_Parent"].ValueAsString();
                // A row that names itself as parent ends the walk, as does a parent key with no
                // row.
                directoryRow = parentKey == directoryId ? null : context.DirectoryTable.FindRows().Where("Directory", parentKey).GetSingleResult();
            }

            return file != null ? Path.Combine(pathSegments, file.FileName) : pathSegments;
        }

        /// <summary>
        /// Extracts a rooted path from a string that may hold a command line. Environment variables
        /// are expanded first. Quoted input uses the first quoted part; other input uses the first
        /// whitespace-separated token that is rooted and expands to something. Example: "\"C:\My
        /// App\x.exe\" /a" yields C:\My App\x.exe. Unquoted text with spaces is split, so only its
        /// first rooted token counts. Without a match the original, unexpanded string is returned.
        /// </summary>
        private string GetFullFilePath(string itemPath)
        {
            if (itemPath.IsNotEmpty())
            {
                string expanded = Environment.ExpandEnvironmentVariables(itemPath);
                // With a quoted start, only the first quoted part is tried; a non-rooted one falls
                // through to returning the input.
                if (expanded.StartsWith("\""))
                {
                    var matches = Regex.Matches(
                        expanded,
                        FilePathInQuotesOrWithoutQuotesPattern);

                    if (matches.Count > 0)
                    {
                        string match = matches[0].Value.SafeToString().Trim('"');

                        if (match.IsPathRooted())
                        {
                            return DbFileNameUtils.ExpandAndHandlePathsWithoutExtensions(match);
                        }
                    }
                }
                else
                {
                    foreach (var item in expanded.Split())
                    {
                        if (item.IsPathRooted())
                        {
                            expanded = DbFileNameUtils.ExpandAndHandlePathsWithoutExtensions(item.SafeToString());
                            if (expanded.IsNotEmpty())
                            {
                                return expanded;
                            }
                        }
                    }
                }
            }

            return itemPath;
        }

        /// <summary>
        /// A file counts as a shortcut only when its name ends in .lnk, ignoring case, and either
        /// an advertised target or a shell-link target path can be read from it.
        /// </summary>
        private bool IsShortcut(FileItem fileItem)
        {
            if (fileItem.FileName.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
            {
                var advertisedShortcutTarget = MsiDatabaseUtils.GetAdvertisedShortcutTarget(fileItem.Path.SourcePath);
                var windowsShortcutTarget = GetShortcutTargetFile(fileItem.Path.SourcePath);
                return advertisedShortcutTarget.IsNotEmpty() || (windowsShortcutTarget != null && windowsShortcutTarget.TargetPath.IsNotEmpty());
            }
            return false;
        }

        /// <summary>
        /// Adds INSTALLDIR as a child of the predefined folder when that folder's path equals the
        /// package's InstallDir, ignoring trailing backslashes but not case. DefaultDir "." makes
        /// INSTALLDIR resolve to the same folder. Nothing happens when InstallDir is empty or an
        /// INSTALLDIR row exists already, so at most one is ever added.
        /// </summary>
        private void TryAddInstallDirForPredefinedDir(BuilderContext context, string predefinedDirKey, string predefinedDirPath)
        {
            if (context.Package.InstallDir.IsEmpty())
            {
                return;
            }

            if (!predefinedDirPath.TrimEnd('\\').Equals(context.Package.InstallDir.TrimEnd('\\')))
            {
                return;
            }

            if (context.DirectoryTable.FindRows().
                Where("Directory", "INSTALLDIR").GetSingleResult() != null)
            {
                return;
            }

            MsiDataRow installDirRow = context.DirectoryTable.CreateRow();
            installDirRow["Directory"].Value = "INSTALLDIR";
            installDirRow["Directory_Parent"].Value = predefinedDirKey;
            installDirRow["DefaultDir"].Value = ".";
            context.DirectoryTable.AddRow(installDirRow);

            context.RegisterAddedDirectory(context.Package.InstallDir, installDirRow);
        }

        /// <summary>
        /// Sets ROOTDRIVE to the system drive root. For each other imported drive, it sets a
        /// property named after that drive's directory key to the drive path, so the directory
        /// resolves to that drive. A drive without a registered key is reported through the
        /// progress callback and skipped, without stopping the loop.
        /// </summary>
        private void ConfigureRootDrives(BuilderContext context, IEnumerable<DirectoryNode> roots)
        {
            var systemDrive = Path.GetPathRoot(Path.SystemDirectory);

            SetProperty(context.PropertyTable, "ROOTDRIVE", systemDrive);

            var drivesNamesPaths = roots.Where(root => !string.Equals(root.DirectoryName, systemDrive, StringComparison.OrdinalIgnoreCase)).ToList();

            foreach (var customDriveRootNode in drivesNamesPaths)
            {
                string rootDriveDirKey = context.FindDirectoryKey(customDriveRootNode.DirectoryName);

                if (rootDriveDirKey.IsEmpty())
                {
                    context.ProgressCallback?.SetError($"Failed to resolve directory key for root drive path: \"{customDriveRootNode.DirectoryName}\"");
                    continue;
                }

                SetProperty(context.PropertyTable, rootDriveDirKey, customDriveRootNode.DirectoryName);                       
            }           
        }

        /// <summary>
        /// Updates the property's value when a row with that name exists, or adds a new row, so
        /// calling it twice leaves one row with the latest value.
        /// </summary>
        private void SetProperty(MsiDataTable propertyTable, string propertyName, string propertyValue)
        {
            MsiDataRow propertyRow = propertyTable.FindRows().Where("Property", propertyName).GetSingleResult();

            if (propertyRow != null)
            {
                propertyRow["Value"].Value = propertyValue;
            }
            else
            {
                propertyRow = propertyTable.CreateRow();
                propertyRow["Property"].Value = propertyName;
                propertyRow["Value"].Value = propertyValue;
                propertyTable.AddRow(propertyRow);
            }
        }
    }
}
