/*
 * Keeps a folder-and-file tree in step with the Directory, Component, File and
 * MsiLockPermissionsEx tables of the open MSI database, hands its root nodes to the view through
 * DirectoryTreeBinding, and turns the view's commands into row inserts, updates and cascade
 * deletes. Edits are written to the tables first. The tree is then rebuilt from the tables when a
 * table event or a DirectoriesAndFilesModifiedEvent arrives, and the node still marked selected is
 * selected again. Creating and renaming a folder take two steps: a start command puts a node into
 * editing state and swaps in the finish and cancel commands the view is bound to. Batch operations
 * hold back application events or tree rebuilds while they run and release them in finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using GongSolutions.Wpf.DragDrop;
using Microsoft.WindowsAPICodePack.Dialogs;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.Database.Events;
using SelraTix.Database.Exceptions;
using SelraTix.Events;
using SelraTix.Models;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.Services;
using SelraTix.Shared;
using SelraTix.Support;
using SelraTix.Tpw.Explorer;
using SelraTix.UI.Common;
using SelraTix.UI.Permissions;
using SelraTix.Utils;
using SelraTix.Validations;
using SelraTix.ViewModels;
using CustomActionService = SelraTix.Msi.Builder.CustomActionService;
using ShortNameGenerator = SelraTix.Msi.Builder.ShortNameGenerator;

namespace SelraTix.UI.FileEditor
{
    /// <summary>
    /// Most members expect an open database from MsiDatabaseManager and a set SelectedItem or
    /// SelectedFile. The CanExecute checks of the commands are what keep handlers from running
    /// without them.
    /// </summary>
    public class FileEditorViewModel : NotifyPropertyChangedSupport
    {
        /// <summary>
        /// Runs BuildDirectoryTree with a cancellation token. RebuildDirectoryTree and RefreshView
        /// wait on it before they read root nodes, so they only see a finished tree.
        /// </summary>
        private readonly QueueableWorker _directoryTreeRebuilder;
        private readonly DirectoryTree _directoryTree;
        /// <summary>
        /// Root nodes as the view shows them. They are replaced as a whole through Reset, never
        /// edited one node at a time.
        /// </summary>
        private readonly ObservableList<DirectoryTreeNode> _directoryTreeBinding;
        /// <summary>
        /// Captured by the CanExecute lambdas. When false, the add, delete, move, table-editor and
        /// create-as-empty commands stay disabled.
        /// </summary>
        private readonly bool _isFileEditorMode;
        private readonly bool _hideFileSelection;

        /// <summary>
        /// Folder node selected in the tree. Most commands act on it.
        /// </summary>
        private DirectoryTreeNode _selectedItem;
        private DirectoryTreeNodeFile _selectedFile;
        /// <summary>
        /// Multi-selection from the file grid. Delete and extract expect DirectoryTreeNodeFile
        /// items in it.
        /// </summary>
        private IList _selectedFiles;

        private ICommand _finishEditingDirectoryCommand;
        private ICommand _cancelEditingDirectoryCommand;
        /// <summary>
        /// Name of the node as it was before a rename began. It is restored on cancel or on an
        /// empty name, then set back to null.
        /// </summary>
        private string _originalDefaultDirOnRename;

        private bool _isEmptyFoldersHidden;
        private bool _isPredefinedFoldersHidden;
        private bool _isViewSelected;
        /// <summary>
        /// While true, RebuildDirectoryTree returns without doing anything. Requests that come in
        /// during this time are dropped, not queued for later.
        /// </summary>
        private bool _suppressTreeRebuild;

        /// <summary>
        /// Parameterless form uses file editor mode with file selection shown. After the chained
        /// constructor has created a private DirectoryTree, the tree found through
        /// DependencyManager replaces it, so this instance works on the shared tree.
        /// </summary>
        public FileEditorViewModel() : this(true, false)
        {
            _directoryTree = DependencyManager.Find<DirectoryTree>();
        }

        /// <summary>
        /// Creates the drop targets, the worker, a private tree, an empty binding and every
        /// command. isFileEditorMode is captured by value into the lambdas, so the mode is fixed
        /// for the life of the instance.
        /// </summary>
        public FileEditorViewModel(bool isFileEditorMode, bool hideFileSelection)
        {
            DataGridDropTarget = new FileEditorViewModelDataGridDropTarget(this);
            TreeViewDropTarget = new FileEditorViewModelTreeViewDropTarget(this);
            _directoryTreeRebuilder = new QueueableWorker();
            _isFileEditorMode = isFileEditorMode;
            _hideFileSelection = hideFileSelection;
            _directoryTree = new DirectoryTree();
            _directoryTreeBinding = new ObservableList<DirectoryTreeNode>();

            CollapseAllCommand = new CommandDelegate(CollapseAll);
            ExpandAllCommand = new CommandDelegate(ExpandAll);
            HideEmptyFoldersCommand = new CommandDelegate(HideEmptyFolders);
            // Renaming needs a node that is not a Windows folder, an error or recursive node, or a
            // root. Creating a subfolder only excludes error or recursive nodes, so new folders
            // can go under Windows folders and roots. Deleting excludes Windows folders but allows
            // roots.
            RenameDirectoryCommand = new CommandDelegate(RenameDirectory, () => !SelectedItem.IsNull() && !SelectedItem.IsWindowsFolder && !SelectedItem.IsErrorOrRecursiveNode && !SelectedItem.IsRoot);
            StartCreateNewDirectoryCommand = new CommandDelegate(StartCreateNewDirectory, () => !SelectedItem.IsNull() && !SelectedItem.IsErrorOrRecursiveNode);
            DeleteDirectoryCommand = new AsyncCommandDelegate(DeleteDirectory, () => !SelectedItem.IsNull() && !SelectedItem.IsWindowsFolder && !SelectedItem.IsErrorOrRecursiveNode);
            CreateFolderAsEmptyCommand = new CommandDelegate<bool>(CreateFolderAsEmpty, (bool param) => !SelectedItem.IsNull() && !SelectedItem.IsWindowsFolder && !SelectedItem.IsErrorOrRecursiveNode && isFileEditorMode);
            AddFilesCommand = new AsyncCommandDelegate(AddFiles, () => !SelectedItem.IsNull() && !SelectedItem.IsErrorOrRecursiveNode && isFileEditorMode);
            AddDirectoriesCommand = new AsyncCommandDelegate(AddDirectories, () => !SelectedItem.IsNull() && !SelectedItem.IsErrorOrRecursiveNode && isFileEditorMode);
            AddDirectoriesAndFilesCommand = new AsyncCommandDelegate<ICollection<string>>(AddDirectoriesAndFiles, (ICollection<string> paths) => !SelectedItem.IsNull() && !SelectedItem.IsErrorOrRecursiveNode && isFileEditorMode);
            // Enabled only when the multi-selection holds at least one file.
            DeleteFilesCommand = new AsyncCommandDelegate(DeleteFiles, () => SelectedFiles != null && SelectedFiles.Cast<DirectoryTreeNodeFile>().Count() > 0 && isFileEditorMode);
            MoveFilesCommand = new AsyncCommandDelegate<FileMoveInfo>(MoveFiles, (FileMoveInfo f) => isFileEditorMode);
            OpenDirectoryInTableEditorCommand = new CommandDelegate(OpenDirectoryInTableEditor, () => CanOpenDirectoryInTableEditor() && isFileEditorMode);
            OpenFileInTableEditorCommand = new CommandDelegate(OpenFileInTableEditor, () => CanOpenFileInTableEditor() && isFileEditorMode);
            ShowFileTableCommand = new CommandDelegate(ShowFileTable, () => isFileEditorMode);
            TextSearchCommand = new CommandDelegate<string>(TextSearch, CanTextSearch);
            EditFolderPermissionsCommand = new CommandDelegate(EditFolderPermissions, CanEditDirectory);
            RemoveFolderPermissionsCommand = new CommandDelegate(RemoveFolderPermissions, CanRemoveFolderPermissions);
            EditFilePermissionsCommand = new CommandDelegate(EditFilePermissions, CanEditFilePermissions);
            RemoveFilePermissionsCommand = new CommandDelegate(RemoveFilePermissions, CanRemoveFilePermissions);
            ExtractFolderCommand = new AsyncCommandDelegate(ExtractFolder, CanExtractFolder);
            ExtractFilesCommand = new AsyncCommandDelegate(ExtractFiles, CanExtractFiles);
        }

        public ICommand CollapseAllCommand { get; }
        public ICommand ExpandAllCommand { get; }
        public ICommand HideEmptyFoldersCommand { get; }
        public ICommand RenameDirectoryCommand { get; }
        public ICommand StartCreateNewDirectoryCommand { get; }
        public ICommand DeleteDirectoryCommand { get; }
        public ICommand CreateFolderAsEmptyCommand { get; }
        public ICommand AddFilesCommand { get; }
        public ICommand AddDirectoriesCommand { get; }
        public ICommand AddDirectoriesAndFilesCommand { get; }
        public ICommand DeleteFilesCommand { get; }
        public ICommand MoveFilesCommand { get; }

        public ICommand OpenDirectoryInTableEditorCommand { get; }
        public ICommand OpenFileInTableEditorCommand { get; }
        public ICommand ShowFileTableCommand { get; }
        public ICommand TextSearchCommand { get; }

        public ICommand EditFolderPermissionsCommand { get; }
        public ICommand RemoveFolderPermissionsCommand { get; }
        public ICommand EditFilePermissionsCommand { get; }
        public ICommand RemoveFilePermissionsCommand { get; }

        /// <summary>
        /// The start commands point this at the create or rename handler, and it is reset to null
        /// when editing ends. The setter raises a change so the view rebinds its confirm action.
        /// </summary>
        public ICommand FinishEditingDirectoryCommand
        {
            get
            {
                return _finishEditingDirectoryCommand;
            }
            private set
            {
                _finishEditingDirectoryCommand = value;
                OnPropertyChanged(nameof(FinishEditingDirectoryCommand));
            }
        }

        /// <summary>
        /// Set together with FinishEditingDirectoryCommand and cleared with it.
        /// </summary>
        public ICommand CancelEditingDirectoryCommand
        {
            get
            {
                return _cancelEditingDirectoryCommand;
            }
            private set
            {
                _cancelEditingDirectoryCommand = value;
                OnPropertyChanged(nameof(CancelEditingDirectoryCommand));
            }
        }

        public ICommand ExtractFolderCommand { get; }
        public ICommand ExtractFilesCommand { get; }

        public DirectoryTree DirectoryTree
        {
            get { return _directoryTree; }
        }

        public ObservableList<DirectoryTreeNode> DirectoryTreeBinding
        {
            get { return _directoryTreeBinding; }
        }

        /// <summary>
        /// Also raises IsCreateFolderAsEmptyChecked, because that value is computed from the
        /// selected node each time it is read.
        /// </summary>
        public DirectoryTreeNode SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
                OnPropertyChanged(nameof(IsCreateFolderAsEmptyChecked));
            }
        }

        public bool IsFileEditorMode
        {
            get { return _isFileEditorMode; }
        }

        public bool HideFileSelection
        {
            get { return _hideFileSelection; }
        }

        /// <summary>
        /// Drop handlers for the file grid and the folder tree. Each gets this instance so it can
        /// reach the commands and the selection.
        /// </summary>
        public IDropTarget DataGridDropTarget { get; }

        public IDropTarget TreeViewDropTarget { get; }

        /// <summary>
        /// Looked up on each read, not cached.
        /// </summary>
        public FileFlyoutController FileFlyoutController
        {
            get { return DependencyManager.Find<FileFlyoutController>(); }
        }

        public DirectoryTreeNodeFile SelectedFile
        {
            get { return _selectedFile; }
            set
            {
                SetProperty(ref _selectedFile, value, nameof(SelectedFile));
            }
        }

        public IList SelectedFiles
        {
            get { return _selectedFiles; }
            set
            {
                SetProperty(ref _selectedFiles, value, nameof(SelectedFiles));
            }
        }

        /// <summary>
        /// True when the CreateFolder table has a row whose Directory_ equals the key of any entry
        /// of the selected node. Example: a node with entries APPDIR and APPDIR2, and a
        /// CreateFolder row only for APPDIR2, gives true. False with no selection, for Windows
        /// folders or error nodes, or when the table is missing.
        /// </summary>
        public bool IsCreateFolderAsEmptyChecked
        {
            get
            {
                if (SelectedItem != null && !SelectedItem.IsWindowsFolder && !SelectedItem.IsErrorOrRecursiveNode)
                {
                    var createFolderTable = MsiDatabaseManager.GetDatabase().FindTable("CreateFolder");
                    if (createFolderTable != null && SelectedItem != null)
                    {
                        var dirKeysUnderSelected = SelectedItem.Entries.Select(x => x.Directory);
                        return createFolderTable.Rows.Where(x => dirKeysUnderSelected.Contains(x["Directory_"].ValueAsString())).Count() > 0;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Only stored here. HideEmptyFolders reads the field to decide visibility, and ClearView
        /// resets it.
        /// </summary>
        public bool IsEmptyFoldersHidden
        {
            get { return _isEmptyFoldersHidden; }
            set
            {
                SetProperty(ref _isEmptyFoldersHidden, value, nameof(IsEmptyFoldersHidden));
            }
        }

        public bool IsPredefinedFoldersHidden
        {
            get { return _isPredefinedFoldersHidden; }
            set
            {
                SetProperty(ref _isPredefinedFoldersHidden, value, nameof(IsPredefinedFoldersHidden));
            }
        }

        /// <summary>
        /// Set from outside. CreateComponentIfNotExist only acts while it is true.
        /// </summary>
        public bool IsViewSelected
        {
            get { return _isViewSelected; }
            set
            {
                SetProperty(ref _isViewSelected, value, nameof(IsViewSelected));
            }
        }

        /// <summary>
        /// The four header strings are constant here. UpdateProFields still raises a change for
        /// them so menus bound to them read them again.
        /// </summary>
        public string ExtractFilesHeader
        {
            get
            {
                return "Extract File(s)";
            }
        }

        public string ExtractDirectoryHeader
        {
            get
            {
                return "Extract Directory";
            }
        }

        public string EditPermissionsHeader
        {
            get
            {
                return "Edit Permissions";
            }
        }

        public string RemovePermissionsHeader
        {
            get
            {
                return "Remove Permissions";
            }
        }

        #region Helpers
        /// <summary>
        /// Builds a Directory row and adds it. Keys listed by PredefinedDirectoryConfig keep
        /// defaultDir exactly as given. Any other name goes through FormatFileName with a
        /// short-name generator over the table's Directory column. The added row is returned so
        /// callers can collect what they inserted.
        /// </summary>
        public MsiDataRow InsertNewDirectory(MsiDataTable dirTable, string key, string parentDir, string defaultDir)
        {
            MsiDataRow newDirRow = dirTable.CreateRow();
            newDirRow["Directory"].Value = key;
            newDirRow["Directory_Parent"].Value = parentDir;
            if (!PredefinedDirectoryConfig.Default.GetDirectoryKeys().Contains(key))
            {
                newDirRow["DefaultDir"].Value = SelraTix.Msi.Builder.DbFileNameUtils.FormatFileName(defaultDir, new ShortNameGenerator(dirTable, "Directory"));
            }
            else
            {
                newDirRow["DefaultDir"].Value = defaultDir;
            }
            dirTable.AddRow(newDirRow, null);
            return newDirRow;
        }
        #endregion

        /// <summary>
        /// Waits for any build in progress so GetRootNodes sees a finished tree, then resets the
        /// binding on the calling thread. Unlike RebuildDirectoryTree, it does not rebuild and does
        /// not restore the selection.
        /// </summary>
        public void RefreshView()
        {
            if (_directoryTreeRebuilder.IsBusy)
            {
                _directoryTreeRebuilder.Wait();
            }
            DirectoryTreeBinding.Reset(_directoryTree.GetRootNodes());
        }

        /// <summary>
        /// Public entry to a full rebuild. It is subject to SuppressTreeRebuild like the
        /// event-driven rebuilds.
        /// </summary>
        public void BuildTree()
        {
            RebuildDirectoryTree();
        }

        /// <summary>
        /// Flattens every shown node with GetFlat and selects the first whose Directory equals key,
        /// compared ordinally and with case. No match leaves SelectedItem unchanged. The search
        /// reads the binding, so it only finds nodes already given to the view.
        /// </summary>
        public void SelectDirectoryByKey(string key)
        {
            foreach (DirectoryTreeNode node in _directoryTreeBinding.SelectMany(node => node.GetFlat()).OfType<DirectoryTreeNode>())
            {
                if (string.Equals(key, node.Directory))
                {
                    SelectedItem = node;
                    return;
                }
            }
        }

        /// <summary>
        /// Same search as SelectDirectoryByKey, but matches the node's MsiTargetPath exactly.
        /// </summary>
        public void SelectDirectoryByTargetPath(string targetPath)
        {
            foreach (DirectoryTreeNode node in _directoryTreeBinding.SelectMany(node => node.GetFlat()).OfType<DirectoryTreeNode>())
            {
                if (string.Equals(targetPath, node.MsiTargetPath))
                {
                    SelectedItem = node;
                    return;
                }
            }
        }

        /// <summary>
        /// Selects both the folder node and the file whose FileKey equals key. The first match in
        /// flattened order wins.
        /// </summary>
        public void SelectFileByKey(string key)
        {
            foreach (DirectoryTreeNode node in _directoryTreeBinding.SelectMany(node => node.GetFlat()).OfType<DirectoryTreeNode>())
            {
                foreach (var file in node.Items)
                {
                    if (string.Equals(key, file.FileKey))
                    {
                        SelectedItem = node;
                        SelectedFile = file;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// A file matches when Path.Combine of node.MsiTargetPath and the file name equals
        /// targetPath exactly. Example: C:\App with a.txt gives C:\App\a.txt. A trailing separator
        /// or a different letter case in targetPath gives no match.
        /// </summary>
        public void SelectFileByTargetPath(string targetPath)
        {
            foreach (DirectoryTreeNode node in _directoryTreeBinding.SelectMany(node => node.GetFlat()).OfType<DirectoryTreeNode>())
            {
                foreach (var file in node.Items)
                {
                    if (string.Equals(targetPath, Path.Combine(node.MsiTargetPath, file.FileName)))
                    {
                        SelectedItem = node;
                        SelectedFile = file;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Paired with UnsuppressTreeRebuild. DeleteFiles calls the two in try and finally.
        /// </summary>
        public void SuppressTreeRebuild()
        {
            _suppressTreeRebuild = true;
        }

        public void UnsuppressTreeRebuild()
        {
            _suppressTreeRebuild = false;
        }

        #region Events
        /// <summary>
        /// Runs at the highest priority when the database closes. It resets the hide flags, the
        /// selection, the binding and the tree, so no node from the closed database stays bound.
        /// </summary>
        [EventListener(Event = typeof(DatabaseClosedEvent), Priority = int.MaxValue)]
        private void ClearView()
        {
            IsEmptyFoldersHidden = false;
            IsPredefinedFoldersHidden = false;
            SelectedFiles?.Clear();
            SelectedFile = null;
            SelectedItem = null;
            DirectoryTreeBinding.Clear();
            _directoryTree.Clear();
        }

        /// <summary>
        /// Roots keep their expanded state. Only their descendants are collapsed, so the top level
        /// stays visible.
        /// </summary>
        private void CollapseAll()
        {
            foreach (var node in _directoryTree.GetRootNodes())
            {
                node.Children.ForEach(child => child.WalkTreeDownWithAction(next => next.IsExpanded = false));
            }
        }

        /// <summary>
        /// Unlike CollapseAll, this also expands the roots themselves.
        /// </summary>
        private void ExpandAll()
        {
            foreach (var node in _directoryTree.GetRootNodes())
            {
                node.WalkTreeDownWithAction(next => next.IsExpanded = true);
            }
        }

        /// <summary>
        /// Applies the current IsEmptyFoldersHidden value. Every non-root node with no items in
        /// itself or below is hidden when the flag is true and shown when it is false. Roots are
        /// never touched. IsPredefinedFoldersHidden is then set to the same flag.
        /// </summary>
        private void HideEmptyFolders()
        {
            foreach (var node in _directoryTree.GetRootNodes())
            {
                foreach (var child in node.Children)
                {
                    child.WalkTreeDownWithAction(next => { if (next.ItemCountInNodeAndChildren == 0) next.IsVisible = !_isEmptyFoldersHidden; });
                }
            }

            IsPredefinedFoldersHidden = _isEmptyFoldersHidden;
        }

        /// <summary>
        /// Starts an in-place rename. It saves the current name for cancel, points the view's
        /// confirm and cancel commands at the rename handlers, and puts the node into editing
        /// state. Nothing is written until FinishRenameDirectory runs.
        /// </summary>
        private void RenameDirectory()
        {
            _originalDefaultDirOnRename = _selectedItem.DefaultDir;
            FinishEditingDirectoryCommand = new CommandDelegate(FinishRenameDirectory);
            CancelEditingDirectoryCommand = new CommandDelegate(CancelRenameFolder);
            SelectedItem.IsEditing = true;
        }

        /// <summary>
        /// Adds a placeholder child named New Folder at index 0 under the selected node. It has an
        /// empty key and the selected node's key as its parent. It exists only in the tree:
        /// FinishCreatingNewDirectory writes its Directory row, and CancelCreatingNewDirectory
        /// removes the node.
        /// </summary>
        private void StartCreateNewDirectory()
        {
            var newDirNode = new DirectoryTreeNode(new PredefinedDirectory(string.Empty, _selectedItem.Directory, "New Folder"));

            SelectedItem.InsertChildNode(newDirNode, 0);
            SelectedItem.RefreshChildren();
            SelectedItem.IsExpanded = true;
            // The parent is deselected before the placeholder becomes SelectedItem, so finish and
            // cancel act on the new node.
            SelectedItem.IsSelected = false;
            SelectedItem = newDirNode;
            newDirNode.IsEditing = true;

            FinishEditingDirectoryCommand = new CommandDelegate(FinishCreatingNewDirectory);
            CancelEditingDirectoryCommand = new CommandDelegate(CancelCreatingNewDirectory);

            // The CreateFolders and RemoveFolders standard actions are registered with the numbers
            // shown as soon as creation starts, even if it is later canceled.
            DependencyManager.Find<CustomActionService>().AddStandartAction("CreateFolders", 3700);
            DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveFolders", 3600);
        }

        /// <summary>
        /// Commits the placeholder. It cleans up the name, rejects a duplicate sibling name, writes
        /// the Directory row plus any missing predefined parents, and then selects the new folder
        /// by its key.
        /// </summary>
        private void FinishCreatingNewDirectory()
        {
            try
            {
                // Events are held back on all threads so the inserts below do not each start a
                // rebuild through the table listeners. One DirectoriesAndFilesModifiedEvent
                // published at the end causes a single rebuild instead.
                DependencyManager.Find<ApplicationEventManager>().SuppressForAllThreads<ApplicationEvent>();
                // The typed name is trimmed. An empty or all-space name becomes New Folder.
                _selectedItem.DefaultDir = _selectedItem.DefaultDir.TrimStart().TrimEnd();

                if (string.IsNullOrEmpty(SelectedItem.DefaultDir))
                {
                    _selectedItem.DefaultDir = "New Folder";
                }

                // The placeholder is one of the siblings, so a count above 1 means another sibling
                // already has this name, and creation is canceled without a message. Example:
                // siblings Bin and Data plus a new Bin give a count of 2. The comparison is
                // case-sensitive, so bin next to Bin passes.
                if (SelectedItem.Parent.Children.Cast<DirectoryTreeNode>().Where(x => x.DefaultDir.Equals(SelectedItem.DefaultDir)).Count() > 1)
                {
                    CancelCreatingNewDirectory();
                    return;
                }

                var directoryTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Directory");
                // The key comes from the folder name with the _dir suffix passed to
                // GenerateUniqueKey. It is written to the node's main entry before the row is
                // added.
                string newKey = MsiDatabaseUtils.GenerateUniqueKey(directoryTable, "Directory", SelectedItem.DefaultDir, "_dir");
                string parentKey = SelectedItem.DirectoryParent;

                SelectedItem.MainEntry.Directory = newKey;
                InsertNewDirectory(directoryTable, newKey, SelectedItem.DirectoryParent, SelectedItem.DefaultDir);

                // The parent key may name a predefined folder that has no row yet. This inserts
                // that row and any missing ancestors so the new row's parent chain resolves.
                InitPredefinedDirectoryAndParentsIfRequired(directoryTable, parentKey);

                // Folders created under PUBLIC also need the public folder custom action.
                if (IsParentFolderPUBLICFolder(SelectedItem.Parent as DirectoryTreeNode))
                {
                    DependencyManager.Find<CustomActionService>().AddPublicFolderCustomAction();
                }

                SelectedItem.IsEditing = false;
                SelectedItem.IsSelected = false;

                // Events are released here, before publishing, so the event is delivered. The
                // finally block releases them again for the early return and exception paths.
                DependencyManager.Find<ApplicationEventManager>().UnsuppressForAllThreads<ApplicationEvent>();
                DependencyManager.Find<ApplicationEventManager>().PublishEvent(new DirectoriesAndFilesModifiedEvent(false));

                FinishEditingDirectoryCommand = null;
                CancelEditingDirectoryCommand = null;
                SelectDirectoryByKey(newKey);
            }
            finally
            {
                DependencyManager.Find<ApplicationEventManager>().UnsuppressForAllThreads<ApplicationEvent>();
            }
        }

        /// <summary>
        /// Returns true when the upward walk from node meets a node with Directory key PUBLIC. The
        /// flag stops further assignments, but the walk still runs to the top.
        /// </summary>
        private bool IsParentFolderPUBLICFolder(DirectoryTreeNode node)
        {
            bool isPublic = false;
            node.WalkTreeUpWithAction(n =>
            {
                if (!isPublic && (n as DirectoryTreeNode).Directory == "PUBLIC")
                {
                    isPublic = true;
                }
            });
            return isPublic;
        }

        /// <summary>
        /// Commits a rename. A non-empty trimmed name goes through FormatFileName with a short-name
        /// generator over the DefaultDir column and is written to the node's Directory row. An
        /// empty name only puts the saved name back on the node and writes nothing. The key is read
        /// first so the folder can be selected again by key afterwards.
        /// </summary>
        private void FinishRenameDirectory()
        {
            string dirKey = _selectedItem.Directory;

            _selectedItem.DefaultDir = _selectedItem.DefaultDir.TrimStart().TrimEnd();

            var directoryTable = MsiDatabaseManager.GetDatabase().FindTable("Directory");

            SelectedItem.IsEditing = false;
            if (SelectedItem.DefaultDir.Length > 0)
            {
                directoryTable.FindRows().Where("Directory", SelectedItem.Directory).GetSingleResult()["DefaultDir"].Value = SelraTix.Msi.Builder.DbFileNameUtils.FormatFileName(SelectedItem.DefaultDir, new ShortNameGenerator(directoryTable, "DefaultDir"));
            }
            else
            {
                _selectedItem.DefaultDir = _originalDefaultDirOnRename;
                _originalDefaultDirOnRename = null;
            }

            FinishEditingDirectoryCommand = null;
            CancelEditingDirectoryCommand = null;
            SelectDirectoryByKey(dirKey);
        }

        /// <summary>
        /// Removes the unsaved placeholder from its parent and selects the parent. No row was
        /// written for it, so nothing else needs undoing.
        /// </summary>
        private void CancelCreatingNewDirectory()
        {
            FinishEditingDirectoryCommand = null;
            CancelEditingDirectoryCommand = null;

            DirectoryTreeNode parent = (DirectoryTreeNode)SelectedItem.Parent;
            parent.RemoveChildNode(SelectedItem);
            parent.RefreshChildren();
            SelectedItem = parent;
        }

        /// <summary>
        /// Puts back the saved name and leaves editing. SelectedItem is set to null and then back,
        /// so the change is raised twice and bindings reload the node.
        /// </summary>
        private void CancelRenameFolder()
        {
            SelectedItem.DefaultDir = _originalDefaultDirOnRename;
            _originalDefaultDirOnRename = null;

            FinishEditingDirectoryCommand = null;
            CancelEditingDirectoryCommand = null;

            SelectedItem.IsEditing = false;
            DirectoryTreeNode editedItem = SelectedItem;
            SelectedItem = null;
            SelectedItem = editedItem;
        }

        /// <summary>
        /// One node can stand for several directory keys, so the Directory row is looked up for
        /// each entry. All of them go to CascadeDeleteRows, whose callback only changes the
        /// progress message.
        /// </summary>
        private async Task DeleteDirectory()
        {
            var directoryTable = MsiDatabaseManager.GetDatabase().FindTable("Directory");
            var rowsToDelete = SelectedItem.Entries.Select(e => directoryTable.FindRows().Where("Directory", e.Directory).GetSingleResult()).ToList();

            var callbacks = new CascadeActionCallbacks()
            {
                CompletedBeforeEvent = (worker, result) =>
                {
                    worker.SetMessage("Updating file tree...");
                }
            };

            await DependencyManager.Find<CascadeActionViewModel>().CascadeDeleteRows(rowsToDelete, callbacks);
        }

        /// <summary>
        /// Checking adds a CreateFolder row for the selected folder and registers CreateFolders and
        /// RemoveFolders. Unchecking deletes the CreateFolder rows of all the node's entries.
        /// </summary>
        private void CreateFolderAsEmpty(bool isChecked)
        {
            if (isChecked)
            {
                CreateFolderAsEmptyChecked();
                DependencyManager.Find<CustomActionService>().AddStandartAction("CreateFolders", 3700);
                DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveFolders", 3600);
            }
            else
            {
                CreateFolderAsEmptyUnchecked();
            }
        }

        /// <summary>
        /// A CreateFolder row needs a component in the folder. The first Component row with this
        /// Directory_ is reused, otherwise a new one is created. When the Component table is
        /// missing, the method throws before anything is changed.
        /// </summary>
        private void CreateFolderAsEmptyChecked()
        {
            if (MsiDatabaseManager.GetDatabase().FindTable("Component") == null)
            {
                throw new AppRuntimeException("Component table does not exist. Please add Component table before executing \"Create as Empty Folder\" action.");
            }

            var directoryTable = MsiDatabaseManager.GetDatabase().FindTable("Directory");
            var componentRows = MsiDatabaseManager.GetDatabase().FindTable("Component")?.Rows.Where(x => x["Directory_"].ValueAsString().Equals(SelectedItem.Directory));

            string componentKey = string.Empty;
            string directoryKey = SelectedItem.Directory;

            if (componentRows?.Count() > 0)
            {
                componentKey = componentRows.First()["Component"].ValueAsString();
            }
            else
            {
                // A new component is connected to the main feature, so a Feature table and a
                // default feature row are created first if they are absent.
                var featureTable = MsiDatabaseManager.GetDatabase().FindTable("Feature");
                if (featureTable == null)
                {
                    featureTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Feature");
                }

                var featureRows = featureTable.Rows;
                if (featureRows.IsEmpty())
                {
                    MsiDatabaseUtils.InitDefaultFeatureRow(featureTable);
                    featureRows = featureTable.Rows;
                }
                featureRows.Where(x => string.IsNullOrEmpty(x["Feature_Parent"].ValueAsString())).IsEmpty();

                var table = MsiDatabaseManager.GetDatabase().FindTable("Component");
                var row = table.CreateRow();
                // Example: folder key APPDIR gives the base key APPDIR_C, which GenerateUniqueKey
                // makes unique. The row gets a generated GUID, Attributes 0 and no KeyPath.
                componentKey = MsiDatabaseUtils.GenerateUniqueKey(table, "Component", directoryKey + "_C");
                row["ComponentId"].Value = MsiDatabaseUtils.GenerateGuid();
                row["Component"].Value = componentKey;
                row["Directory_"].Value = directoryKey;
                row["Attributes"].Value = 0;
                table.AddRow(row, null);

                MsiDatabaseUtils.ConnectComponentToMainFeature(componentKey);
            }

            // The CreateFolder row links the folder and its component. The table is created on
            // first use.
            var createFolderTable = MsiDatabaseUtils.FindOrInitPredefinedTable("CreateFolder");
            var createFolderRow = createFolderTable.CreateRow();
            createFolderRow["Directory_"].Value = directoryKey;
            createFolderRow["Component_"].Value = componentKey;
            createFolderTable.AddRow(createFolderRow, null);
            SelectDirectoryByKey(directoryKey);
        }

        /// <summary>
        /// Deletes every CreateFolder row for any of the node's directory keys, which makes
        /// IsCreateFolderAsEmptyChecked false. A component created when the box was checked stays
        /// in the Component table.
        /// </summary>
        private void CreateFolderAsEmptyUnchecked()
        {
            var createFolderTable = MsiDatabaseManager.GetDatabase().FindTable("CreateFolder");

            var dirKeysUnderSelected = SelectedItem.Entries.Select(x => x.Directory);
            var rowsToDelete = createFolderTable.Rows.Where(x => dirKeysUnderSelected.Contains(x["Directory_"].ValueAsString())).ToList();
            createFolderTable.DeleteRows(rowsToDelete);
        }

        /// <summary>
        /// Opens a multi-select folder picker. On OK with at least one folder, the folders are
        /// added under the selected node's RealTargetPath, and the four file and folder standard
        /// actions are registered with the numbers shown. Canceling changes nothing.
        /// </summary>
        private async Task AddDirectories()
        {
            var fileDialog = new CommonOpenFileDialog();
            fileDialog.Multiselect = true;
            fileDialog.IsFolderPicker = true;
            if (fileDialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                if (fileDialog.FileNames != null && fileDialog.FileNames.Count() > 0)
                {
                    await DependencyManager.Find<CommonViewModelActions>().AddDirectoriesAndFiles(fileDialog.FileNames.ToList(), SelectedItem.RealTargetPath);
                    DependencyManager.Find<CustomActionService>().AddStandartAction("InstallFiles", 4000);
                    DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveFiles", 3500);
                    DependencyManager.Find<CustomActionService>().AddStandartAction("CreateFolders", 3700);
                    DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveFolders", 3600);
                }
            }
        }

        /// <summary>
        /// Same steps as the picker path, but for paths passed in directly. No check is made for an
        /// empty collection.
        /// </summary>
        private async Task AddDirectoriesAndFiles(ICollection<string> paths)
        {
            await DependencyManager.Find<CommonViewModelActions>().AddDirectoriesAndFiles(paths, SelectedItem.RealTargetPath);
            DependencyManager.Find<CustomActionService>().AddStandartAction("InstallFiles", 4000);
            DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveFiles", 3500);
            DependencyManager.Find<CustomActionService>().AddStandartAction("CreateFolders", 3700);
            DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveFolders", 3600);
        }

        /// <summary>
        /// The standard actions are registered after AddFiles returns, whatever it added.
        /// </summary>
        private async Task AddFiles()
        {
            await DependencyManager.Find<CommonViewModelActions>().AddFiles(SelectedItem.RealTargetPath);
            DependencyManager.Find<CustomActionService>().AddStandartAction("InstallFiles", 4000);
            DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveFiles", 3500);
            DependencyManager.Find<CustomActionService>().AddStandartAction("CreateFolders", 3700);
            DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveFolders", 3600);
        }

        /// <summary>
        /// Moves the given File rows into the target folder by giving them new components there.
        /// This runs on a background worker with a progress dialog. Events are held back on the
        /// worker thread. The finally block releases them and publishes one
        /// DirectoriesAndFilesModifiedEvent, which rebuilds the tree.
        /// </summary>
        private async Task MoveFiles(FileMoveInfo fileMoveInfo)
        {
            WorkerWithProgressDialog workerWithProgressDialog = new WorkerWithProgressDialog();
            await workerWithProgressDialog.ExecuteAction(() =>
            {
                try
                {
                    // Decided before the move. It is true only when the target is PUBLIC and still
                    // holds no folders or files, so the public folder action is added the first
                    // time something lands there.
                    bool wasPublicCreated = fileMoveInfo.TargetDir.Directory == "PUBLIC" && fileMoveInfo.TargetDir.Children.IsEmpty() && fileMoveInfo.TargetDir.Items.IsEmpty();
                    // The old component keys are taken from every moved file. After the move,
                    // each of those components is re-evaluated.
                    var oldComponentKeys = fileMoveInfo.Files.Select(x => x["Component_"].ValueAsString()).Distinct().ToList();

                    DependencyManager.Find<ApplicationEventManager>().SuppressEventForThread<ApplicationEvent>();

                    workerWithProgressDialog.SetMessage("Moving files");

                    var fileTable = MsiDatabaseUtils.FindOrInitPredefinedTable("File");
                    var componentTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Component");
                    var directoryTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Directory");

                    // Files whose source path ends with one of SingleComponentFileExtensions,
                    // ignoring case, each get their own chunk; all other files share one chunk.
                    // Each chunk becomes one new component. Example, if .dll were in the list:
                    // moving a.dll, b.dll, x.txt and y.txt gives three chunks, [a.dll], [b.dll]
                    // and [x.txt, y.txt].
                    var singleComponentFiles = fileMoveInfo.Files.Where(x => MsiDatabaseConstants.SingleComponentFileExtensions.Any(y => MsiDatabaseManager.GetDatabase().GetSourcePath(x["File"].ValueAsString(), false).EndsWith(y, StringComparison.OrdinalIgnoreCase))).ToList();
                    var multiComponentFiles = fileMoveInfo.Files.Except(singleComponentFiles).ToList();

                    var fileChunks = new List<List<MsiDataRow>>();
                    if (singleComponentFiles.Count > 0)
                    {
                        fileChunks.AddRange(singleComponentFiles.Select(x => new List<MsiDataRow>() { x }));
                    }
                    if (multiComponentFiles.Count > 0)
                    {
                        fileChunks.Add(multiComponentFiles);
                    }

                    SafeKeyAccessDictionary<string, MsiDataRow> existingFilesToNewComponentMap = new SafeKeyAccessDictionary<string, MsiDataRow>();

                    foreach (var chunk in fileChunks)
                    {
                        List<MsiDataRow> fileChunk;
                        if (chunk.Count() <= 1)
                        {
                            fileChunk = chunk;
                        }
                        else
                        {
                            // Chunks of several files are sorted by full source path. The first
                            // file names the component and becomes its KeyPath, so the same set of
                            // files always yields the same choice.
                            fileChunk = chunk.OrderBy(x => Path.Combine(MsiDatabaseManager.GetDatabase().MsiFilePath, MsiDatabaseManager.GetDatabase().GetSourcePath(x["File"].ValueAsString(), false))).ToList();
                        }

                        var existingDirectory = directoryTable.FindRows().Where("Directory", fileMoveInfo.TargetDir.Directory).GetSingleResult();
                        // A target without a Directory row gets one under TARGETDIR, with its key
                        // as its name. The check runs for every chunk, but once the first chunk
                        // has inserted the row, later chunks find it.
                        if (existingDirectory is null)
                        {
                            InsertNewDirectory(directoryTable, fileMoveInfo.TargetDir.Directory, "TARGETDIR", fileMoveInfo.TargetDir.Directory);
                        }

                        var firstFileKey = fileChunk.First()["File"].ValueAsString();

                        // The first file key is both the base component key and the KeyPath.
                        // InitComponentRow takes the attributes from the target folder and its
                        // ancestors.
                        var componentRow = InitComponentRow(componentTable, firstFileKey, fileMoveInfo.TargetDir.Directory, firstFileKey);
                        string actualComponentKey = componentRow["Component"].ValueAsString();

                        componentTable.AddRow(componentRow, null);
                        MsiDatabaseUtils.ConnectComponentToMainFeature(componentRow["Component"].ValueAsString());

                        foreach (var row in fileChunk)
                        {
                            // Points each file in the chunk at the new component. The old
                            // components are evaluated after the loop.
                            row["Component_"].Value = actualComponentKey;

                            string fullSourcePath = Path.Combine(MsiDatabaseManager.GetDatabase().MsiFilePath, MsiDatabaseManager.GetDatabase().GetSourcePath(row["File"].ValueAsString(), false));
                            existingFilesToNewComponentMap[fullSourcePath] = row;
                        }
                    }

                    ComponentUtils.EvaluateKeyPathOrCleanup(oldComponentKeys);

                    if (wasPublicCreated)
                    {
                        DependencyManager.Find<CustomActionService>().AddPublicFolderCustomAction();
                    }
                }
                finally
                {
                    DependencyManager.Find<ApplicationEventManager>().UnsuppressEventForThread<ApplicationEvent>();
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new DirectoriesAndFilesModifiedEvent(false));
                }
            }, null);
        }

        /// <summary>
        /// Deletes the selected File rows with tree rebuilds held back. Afterwards it removes from
        /// the selected node only the files whose rows were really deleted, so the view updates
        /// without a full rebuild. The callback passes the deleted rows to
        /// EvaluateKeyPathOrCleanup. The finally block lifts the hold even when the delete throws.
        /// </summary>
        private async Task DeleteFiles()
        {
            try
            {
                SuppressTreeRebuild();
                var callbacks = new CascadeActionCallbacks()
                {
                    CompletedAfterEvent = (worker, deletedRows) =>
                    {
                        worker.SetMessage("Updating component key paths...");
                        ComponentUtils.EvaluateKeyPathOrCleanup(deletedRows);
                    }
                };

                var rowsToDelete = SelectedFiles.Cast<DirectoryTreeNodeFile>().Select(x => x.Row).ToList();
                var cascadeDeleteRows = await DependencyManager.Find<CascadeActionViewModel>().CascadeDeleteRows(rowsToDelete, callbacks);

                // An empty result leaves the node as it was.
                if (cascadeDeleteRows.Count() > 0)
                {
                    SelectedItem.RemoveItems(SelectedFiles.Cast<DirectoryTreeNodeFile>().Where(file => cascadeDeleteRows.Contains(file.Row)));
                    SelectedItem.RefreshItems();
                }
            }
            finally
            {
                UnsuppressTreeRebuild();
            }
        }

        /// <summary>
        /// Walks up from currentDirectory and inserts a Directory row from
        /// PredefinedDirectoryConfig for each missing key. It stops at a key that already has a row
        /// or at an empty key. Example: key A is missing and its configured parent B exists, so
        /// only row A is inserted and returned; if B were missing too, B would be inserted next.
        /// Inserted rows come back in child-to-parent order.
        /// </summary>
        private List<MsiDataRow> InitPredefinedDirectoryAndParentsIfRequired(MsiDataTable directoryTable, string currentDirectory)
        {
            List<MsiDataRow> directories = new List<MsiDataRow>();
            MsiDataRow dir = directoryTable.FindRows().Where("Directory", currentDirectory).GetSingleResult();
            while (dir is null && currentDirectory.IsNotEmpty())
            {
                PredefinedDirectory newDir = PredefinedDirectoryConfig.Default.GetDirectory(currentDirectory);
                directories.Add(InsertNewDirectory(directoryTable, newDir.Directory, newDir.Parent, newDir.DefaultDir));
                currentDirectory = newDir.Parent;
                dir = directoryTable.FindRows().Where("Directory", currentDirectory).GetSingleResult();
            }
            return directories;
        }

        /// <summary>
        /// Builds a Component row but does not add it. The row gets a unique key from
        /// possibleComponentKey with suffix _C, a new upper-case GUID in braces as ComponentId, the
        /// directory and the KeyPath. The caller adds the row and connects it to a feature.
        /// </summary>
        private MsiDataRow InitComponentRow(MsiDataTable componentTable, string possibleComponentKey, string directoryKey, string keyPath)
        {
            string componentKey = MsiDatabaseUtils.GenerateUniqueKey(componentTable, "Component", possibleComponentKey, "_C");
            MsiDataRow row = componentTable.CreateRow();
            row["Component"].Value = componentKey;
            var guid = Guid.NewGuid();
            row["ComponentId"].Value = "{" + guid.ToString().ToUpper() + "}";
            row["Directory_"].Value = directoryKey;
            row["KeyPath"].Value = keyPath;
            row["Attributes"].Value = 0;
            int attrToAdd = 0;
            // Attributes accumulate over the directory and every ancestor that has a row. 0x10 is
            // set for a system folder, 0x100 for an x64 folder and 0x8 for a shared-DLL-count folder.
            // The value 0 set above is overwritten here.
            WalkDirectoryTreeUpWithAction(directoryKey, (nextKey) =>
            {
                // Each matching ancestor sets its flag, so nested folders in the same set leave
                // a single bit set.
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

            // Example: a folder whose ancestors include a key from SystemFolders and a key from
            // X64Folders gets Permanent and Is64Bit combined by OR.
            row["Attributes"].Value = attrToAdd;
            return row;
        }

        /// <summary>
        /// Calls action for directoryKey and each ancestor reached through Directory_Parent in the
        /// Directory table. When the table is missing, action is never called.
        /// </summary>
        private void WalkDirectoryTreeUpWithAction(string directoryKey, Action<string> action)
        {
            MsiDataTable directoryTable = MsiDatabaseManager.GetDatabase().FindTable("Directory");
            if (directoryTable != null)
            {
                Stack<string> dirKeysToProcess = new Stack<string>();
                dirKeysToProcess.Push(directoryKey);
                // The stack never holds more than one key, so this walks the parent chain upward.
                // It ends when a key has no row, for example the empty parent of a root, or when
                // a root lists itself as its parent.
                while (dirKeysToProcess.Any())
                {
                    directoryKey = dirKeysToProcess.Pop();
                    var directoryRow = directoryTable.FindRows().Where("Directory", directoryKey).GetSingleResult();
                    if (directoryRow != null)
                    {
                        action(directoryKey);
                        string parentKey = directoryRow["Directory_Parent"].ValueAsString();
                        if (!string.Equals(parentKey, directoryKey))
                        {
                            dirKeysToProcess.Push(parentKey);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Switches the main window to the table editor, selects the Directory row of the node's
        /// main entry and closes the file flyout. CanOpenDirectoryInTableEditor makes sure that row
        /// exists first.
        /// </summary>
        private void OpenDirectoryInTableEditor()
        {
            var dirRow = MsiDatabaseManager.GetDatabase().FindTable("Directory").FindRows().Where("Directory", _selectedItem.MainEntry.Directory).GetSingleResult();
            DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
            DependencyManager.Find<TableEditorViewModel>().SetSelectedTable("Directory");
            DependencyManager.Find<TableEditorViewModel>().SetSelectedRow(dirRow.PrimaryKey);
            DependencyManager.Find<FileFlyoutController>().CloseFlyout();
        }

        /// <summary>
        /// False when nothing is selected, the node has no main entry, the Directory table is
        /// missing or it has no row for that key.
        /// </summary>
        private bool CanOpenDirectoryInTableEditor()
        {
            if (_selectedItem is null || _selectedItem.MainEntry is null)
            {
                return false;
            }
            var dirTable = MsiDatabaseManager.GetDatabase().FindTable("Directory");
            if (dirTable is null)
            {
                return false;
            }
            var dirRow = dirTable.FindRows().Where("Directory", _selectedItem.MainEntry.Directory).GetSingleResult();
            return !(dirRow is null);
        }

        /// <summary>
        /// Same steps for the selected file's row in the File table.
        /// </summary>
        private void OpenFileInTableEditor()
        {
            DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
            DependencyManager.Find<TableEditorViewModel>().SetSelectedTable("File");
            DependencyManager.Find<TableEditorViewModel>().SetSelectedRow(_selectedFile.Row.PrimaryKey);
            DependencyManager.Find<FileFlyoutController>().CloseFlyout();
        }

        private bool CanOpenFileInTableEditor()
        {
            return !(_selectedFile is null);
        }

        /// <summary>
        /// Runs on database open, just below the highest priority. Progress is reported only when
        /// the event carries a callback.
        /// </summary>
        [EventListener(Event = typeof(DatabaseOpenedEvent), Priority = int.MaxValue - 1)]
        private void BuildTree(DatabaseOpenedEvent appEvent)
        {
            appEvent.ProgressCallback?.SetMessage("Loading File Editor");
            RebuildDirectoryTree();
            appEvent.ProgressCallback?.AddProcessed();
        }

        /// <summary>
        /// Each table and row listener reduces its event to table names. Only changes to Directory,
        /// Component, File or MsiLockPermissionsEx rebuild the tree.
        /// </summary>
        [EventListener(Event = typeof(TableAddedEvent), Priority = int.MaxValue)]
        private void OnTableAdded(TableAddedEvent appEvent)
        {
            OnTableModified(appEvent.Table.TableName);
        }

        [EventListener(Event = typeof(TableDroppedEvent), Priority = int.MaxValue)]
        private void OnTableDropped(TableDroppedEvent appEvent)
        {
            OnTableModified(appEvent.Table.TableName);
        }

        [EventListener(Event = typeof(TableImportedEvent), Priority = int.MaxValue)]
        private void OnTableImported(TableImportedEvent appEvent)
        {
            OnTableModified(appEvent.Table.TableName);
        }

        [EventListener(Event = typeof(RowsAddedEvent), Priority = int.MaxValue)]
        private void OnRowsAdded(RowsAddedEvent appEvent)
        {
            OnTableModified(appEvent.AddedRows.First().Table.TableName);
        }

        [EventListener(Event = typeof(RowsDeletedEvent), Priority = int.MaxValue)]
        private void OnRowsDeleted(RowsDeletedEvent appEvent)
        {
            // Deleted rows can come from several tables, so the distinct table names are checked
            // together.
            var updatedTables = appEvent.DeletedRows.Select(x => x.Table.TableName).Distinct().ToList();
            OnTableModified(updatedTables);
        }

        [EventListener(Event = typeof(PrimaryKeyModifiedEvent), Priority = int.MaxValue)]
        private void OnPrimaryKeyModified(PrimaryKeyModifiedEvent appEvent)
        {
            OnTableModified(appEvent.AddedRow.Table.TableName);
        }

        /// <summary>
        /// Rebuilds first, then may create the component that a File row now points to.
        /// </summary>
        [EventListener(Event = typeof(RowModifiedEvent), Priority = int.MaxValue)]
        private void OnRowModified(RowModifiedEvent appEvent)
        {
            OnTableModified(appEvent.DataObject.Table.TableName);
            CreateComponentIfNotExist(appEvent);
        }

        /// <summary>
        /// Registered with the default priority, unlike the other listeners here.
        /// </summary>
        [EventListener(Event = typeof(BulkCellUpdateEvent))]
        private void OnBulkCellUpdateEvent(BulkCellUpdateEvent @event)
        {
            var updatedTables = @event.ModifiedCells.Select(x => x.TableName).ToList();
            if (updatedTables.ContainsAtLeastOne(new string[] { "Directory", "Component", "File", "MsiLockPermissionsEx" }))
            {
                RebuildDirectoryTree();
            }
        }

        private void CreateComponentIfNotExist(RowModifiedEvent appEvent)
        {
            // Create a new component if trying to set a file to a component that doesn't yet exist
            if (DependencyManager.Find<MainApplicationViewModel>().SelectedPage == UIPage.AdvancedEditor && IsViewSelected)
            {
                // Only edits of the File.Component_ column count, and only while a file and a
                // folder are both selected.
                if (SelectedFile != null
                    && SelectedItem != null
                    && appEvent.DataObject.Table.TableName == "File"
                    && appEvent.DataObject.Column.ColumnName == "Component_")
                {
                    MsiDataTable componentTable = MsiDatabaseManager.GetDatabase().FindTable("Component");
                    MsiDataRow newComponent = componentTable.FindRows().Where("Component", appEvent.DataObject.Value).GetSingleResult();
                    MsiDataRow oldComponent = appEvent.OldValue.SafeToString().IsNotEmpty() ? componentTable.FindRows().Where("Component", appEvent.OldValue).GetSingleResult() : null;
                    // A component row is created only when the key typed into File.Component_ does
                    // not exist yet. It takes the selected directory and the selected file as
                    // KeyPath, and derives its Attributes from the old component when that one
                    // exists, else from 0.
                    if (newComponent is null)
                    {
                        MsiDataRow row = componentTable.CreateRow();
                        string componentKey = MsiDatabaseUtils.GenerateUniqueKey(componentTable, "Component", appEvent.DataObject.Value.SafeToString());
                        row["ComponentId"].Value = MsiDatabaseUtils.GenerateGuid();
                        row["Component"].Value = componentKey;
                        row["Directory_"].Value = SelectedItem.Directory;
                        row["Attributes"].Value = ComponentUtils.SetFileKeyPathAttribute(oldComponent?["Attributes"].Value.ToNullableInt() ?? 0);
                        row["KeyPath"].Value = SelectedFile.FileKey;
                        componentTable.AddRow(row, null);
                        MsiDatabaseUtils.ConnectComponentToMainFeature(componentKey);
                    }
                    // The previous component is evaluated whether or not a new one was created,
                    // because it no longer holds this file.
                    string oldComponentKey = appEvent.OldValue.SafeToString();
                    if (oldComponentKey.IsNotEmpty())
                    {
                        ComponentUtils.EvaluateKeyPathOrCleanup(new List<string>() { oldComponentKey });
                    }
                }
            }
        }

        /// <summary>
        /// Tables whose contents the tree is built from.
        /// </summary>
        private void OnTableModified(string tableName)
        {
            if (tableName == "Directory" || tableName == "Component" || tableName == "File" || tableName == "MsiLockPermissionsEx")
            {
                RebuildDirectoryTree();
            }
        }

        /// <summary>
        /// Overload for events that name several tables.
        /// </summary>
        private void OnTableModified(IEnumerable<string> updatedTables)
        {
            if (updatedTables.ContainsAtLeastOne(new string[] { "Directory", "Component", "File", "MsiLockPermissionsEx" }))
            {
                RebuildDirectoryTree();
            }
        }

        /// <summary>
        /// Shared handler for changes to the whole database and for
        /// DirectoriesAndFilesModifiedEvent, which this class publishes after its own batch edits.
        /// </summary>
        [EventListener(Event = typeof(TransformAppliedEvent), Priority = int.MaxValue)]
        [EventListener(Event = typeof(TransformCreatedEvent), Priority = int.MaxValue)]
        [EventListener(Event = typeof(TransformRemovedEvent), Priority = int.MaxValue)]
        [EventListener(Event = typeof(MergeModuleAppliedEvent), Priority = int.MaxValue)]
        [EventListener(Event = typeof(DatabaseCleanedEvent), Priority = int.MaxValue)]
        [EventListener(Event = typeof(DatabaseRefreshedEvent), Priority = int.MaxValue)]
        [EventListener(Event = typeof(PermissionsAppliedEvent), Priority = int.MaxValue)]
        [EventListener(Event = typeof(DirectoriesAndFilesModifiedEvent), Priority = int.MaxValue - 1)]
        [EventListener(Event = typeof(TemplateAppliedEvent), Priority = int.MaxValue - 1)]
        private void RebuildDirectoryTree()
        {
            if (!_suppressTreeRebuild)
            {
                // The build runs through the worker and is waited for, so the caller is blocked
                // until the tree is complete.
                _directoryTreeRebuilder.Execute((CancellationToken tok) => _directoryTree.BuildDirectoryTree(tok));
                if (_directoryTreeRebuilder.IsBusy)
                {
                    _directoryTreeRebuilder.Wait();
                }

                // After the build, all roots are walked to find the node still marked IsSelected.
                // If several are marked, the last one walked wins. If none is marked, SelectedItem
                // becomes null.
                var roots = _directoryTree.GetRootNodes();
                DirectoryTreeNode itemToSelect = null;
                foreach (DirectoryTreeNode root in roots)
                {
                    root.WalkTreeDownWithAction(
                        node =>
                        {
                            if (node.IsSelected)
                            {
                                itemToSelect = (DirectoryTreeNode)node;
                            }
                        });
                }
                // Binding and selection are set on the UI thread, because rebuilds can be started
                // from worker threads, for example by the event MoveFiles publishes.
                PresentationExtensions.RunOnUIThread(new Action(
                    () =>
                    {
                        DirectoryTreeBinding.Reset(roots);
                        SelectedItem = itemToSelect;
                    }), DispatcherPriority.Normal);
            }
        }
        #endregion

        /// <summary>
        /// Opens the table editor on the File table. Does nothing when that table does not exist.
        /// </summary>
        private void ShowFileTable()
        {
            var table = MsiDatabaseManager.GetDatabase().FindTable("File");
            if (table != null)
            {
                DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
                DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(table.TableName);
            }
        }

        /// <summary>
        /// TextSearchService searches starting from the current selection. A null result keeps the
        /// selection.
        /// </summary>
        private void TextSearch(string textToSearch)
        {
            var node = DependencyManager.Find<TextSearchService>().TextSearchFileTree(_directoryTree.GetRootNodes(), SelectedItem, textToSearch);
            if (node != null)
            {
                SelectedItem = node;
            }
        }

        private bool CanTextSearch(string textToSearch)
        {
            // Disabled while a node is being renamed or created, so a search cannot move the
            // selection off the node being edited.
            return textToSearch.IsNotEmpty() && SelectedItem != null && !SelectedItem.IsEditing;
        }

        /// <summary>
        /// Needs a Pro license. With one, it opens a modal permission editor for the selected
        /// folder key; without one, it shows the Pro-required window.
        /// </summary>
        private async void EditFolderPermissions()
        {
            if (ProLicenseFeatureController.IsProLicense)
            {
                DirectoryPermissionEditorViewModel _directoryPermissionEditorViewModel = new DirectoryPermissionEditorViewModel(_selectedItem.Directory);
                WindowManager.CreateWindow<DirectoryPermissionEditorWindow>(_directoryPermissionEditorViewModel, true);
                _directoryPermissionEditorViewModel.ShowModalWindow();
            }
            else
            {
                await ProLicenseFeatureController.ShowProRequiredWindow();
            }
        }

        /// <summary>
        /// Same license check. The editor gets the file key and the key of the file's component.
        /// </summary>
        private async void EditFilePermissions()
        {
            if (ProLicenseFeatureController.IsProLicense)
            {
                string _fileKey = _selectedFile.FileKey;
                string _componentKey = _selectedFile.ComponentFK;

                FilePermissionEditorViewModel filePermissionEditorViewModel = new FilePermissionEditorViewModel(_fileKey, _componentKey);
                WindowManager.CreateWindow<FilePermissionEditorWindow>(filePermissionEditorViewModel, true);
                filePermissionEditorViewModel.ShowModalWindow();
            }
            else
            {
                await ProLicenseFeatureController.ShowProRequiredWindow();
            }
        }

        private bool CanEditFilePermissions()
        {
            return CanEditFile();
        }

        /// <summary>
        /// Deletes the MsiLockPermissionsEx rows that lock the selected folder. With a non-Pro
        /// license it shows the Pro-required window instead.
        /// </summary>
        private async void RemoveFolderPermissions()
        {
            if (ProLicenseFeatureController.IsProLicense)
            {
                var permissions = GetExistingFolderPermissions(_selectedItem);
                if (permissions != null)
                {
                    MsiDatabaseManager.GetDatabase().FindTable("MsiLockPermissionsEx").DeleteRows(permissions);
                }
            }
            else
            {
                await ProLicenseFeatureController.ShowProRequiredWindow();
            }
        }

        /// <summary>
        /// Folder locks are the rows with Table CreateFolder and the folder key as LockObject.
        /// Returns null when the table is missing, otherwise a list that can be empty.
        /// </summary>
        private ICollection<MsiDataRow> GetExistingFolderPermissions(DirectoryTreeNode node)
        {
            string dirKey = node.Directory;
            var lockTable = MsiDatabaseManager.GetDatabase().FindTable("MsiLockPermissionsEx");
            if (lockTable != null)
            {
                var existingPerms = lockTable.FindRows().Where("Table", "CreateFolder").Where("LockObject", dirKey).GetResultList().Where(resultsPerLock => resultsPerLock.IsNotEmpty()).ToList();
                if (existingPerms != null)
                {
                    return existingPerms;
                }
            }
            return null;
        }

        private bool CanRemoveFolderPermissions()
        {
            // CanEditDirectory is checked first, so IsPermissionsApplied is only read on a
            // selected node.
            return CanEditDirectory() && SelectedItem.IsPermissionsApplied;
        }

        private async void RemoveFilePermissions()
        {
            if (ProLicenseFeatureController.IsProLicense)
            {
                var existing = GetExistingFilePermissions(_selectedFile);
                if (existing != null)
                {
                    MsiDatabaseManager.GetDatabase().FindTable("MsiLockPermissionsEx").DeleteRows(existing);
                }
            }
            else
            {
                await ProLicenseFeatureController.ShowProRequiredWindow();
            }
        }

        /// <summary>
        /// File locks are the rows with Table File and the file key as LockObject. Returns null
        /// when no database is open or the table is missing.
        /// </summary>
        private ICollection<MsiDataRow> GetExistingFilePermissions(DirectoryTreeNodeFile node)
        {
            MsiDatabase db = MsiDatabaseManager.GetDatabase();
            if (db is null)
            {
                return null;
            }

            MsiDataTable lockTable = db.FindTable("MsiLockPermissionsEx");
            if (lockTable is null)
            {
                return null;
            }

            return lockTable.FindRows().Where("Table", "File").Where("LockObject", node.FileKey).GetResultList().Where(resultsPerLock => resultsPerLock.IsNotEmpty()).ToList();
        }

        private bool CanRemoveFilePermissions()
        {
            // CanEditFile is checked first, so SelectedFile is not null when IsPermissionsApplied
            // is read.
            return CanEditFile() && SelectedFile.IsPermissionsApplied;
        }

        private bool CanEditDirectory()
        {
            return SelectedItem != null
                && !SelectedItem.IsWindowsFolder
                && !SelectedItem.IsErrorOrRecursiveNode
                && !SelectedItem.IsRoot;
        }

        private bool CanEditFile()
        {
            return SelectedFile != null
                && _isFileEditorMode;
        }

        /// <summary>
        /// Needs a Pro license. In the background it collects the file keys of the selected node
        /// and of every node below it, extracts them, then checks each source path. The first
        /// missing path posts a failure to the status bar and throws ExtractFilesException, so
        /// Explorer is not opened. On success it posts Directory extracted and opens Explorer at
        /// the folder's source path.
        /// </summary>
        private async Task ExtractFolder()
        {
            await ProLicenseFeatureController.EvaluateAndRun(
                async () =>
                {
                    // Make sure that every file is actually extracted.
                    await ActionWithProgressDialog.Create().WithInitialMessage("Extracting directory...").InvokeBackground((pc) =>
                    {
                        List<string> filesToExtract = new List<string>();
                        SelectedItem.WalkTreeDownWithAction(node =>
                        {
                            foreach (var file in node.Items)
                            {
                                filesToExtract.Add(file.FileKey);
                            }
                        });

                        MsiDatabaseManager.GetDatabase().ExtractFiles(filesToExtract);
                        StatusBarUpdateModel model;
                        foreach (var file in filesToExtract)
                        {
                            if (!File.Exists(MsiDatabaseManager.GetDatabase().GetSourcePath(file.SafeToString(), true)))
                            {
                                model = new StatusBarUpdateModel(DateTime.Now.ToString("HH:mm:ss"), "Failed to extract files.");
                                DependencyManager.Find<GenericStatusBarViewModel>().UpdateStatusBar(model);
                                throw new ExtractFilesException("Failed to extract directory.");
                            }
                        }

                        model = new StatusBarUpdateModel(DateTime.Now.ToString("HH:mm:ss"), "Directory extracted");
                        DependencyManager.Find<GenericStatusBarViewModel>().UpdateStatusBar(model);
                    });
                    ExplorerWrapper.OpenWinExplorer(MsiDatabaseManager.GetDatabase().GetDirectorySourcePath(SelectedItem.Directory, true), false);
                });
        }
        private bool CanExtractFolder()
        {
            // Enabled only when the folder or something below it holds files.
            return SelectedItem != null && SelectedItem.ItemCountInNodeAndChildren > 0;
        }

        /// <summary>
        /// Needs a Pro license. Extraction runs in the background, and the check for each file runs
        /// after the dialog has finished. Any missing file posts a failure and throws. Otherwise
        /// Explorer opens on the first selected file's source path with the true flag.
        /// </summary>
        private async Task ExtractFiles()
        {
            await ProLicenseFeatureController.EvaluateAndRun(
                async () =>
                {
                    // Make sure that every file is actually extracted.
                    await ActionWithProgressDialog.Create().WithInitialMessage("Extracting files...").InvokeBackground((pc) =>
                    {
                        List<string> filesToExtract = new List<string>();
                        foreach (var file in SelectedFiles)
                        {
                            DirectoryTreeNodeFile filenode = file as DirectoryTreeNodeFile;
                            filesToExtract.Add(filenode.FileKey);
                        }
                        MsiDatabaseManager.GetDatabase().ExtractFiles(filesToExtract);
                        StatusBarUpdateModel model = new StatusBarUpdateModel(DateTime.Now.ToString("HH:mm:ss"), "Files extracted");
                        DependencyManager.Find<GenericStatusBarViewModel>().UpdateStatusBar(model);
                    });

                    if (SelectedFiles.Count > 0)
                    {
                        IEnumerable<DirectoryTreeNodeFile> files = SelectedFiles.OfType<DirectoryTreeNodeFile>();
                        foreach (var file in files)
                        {
                            if (!File.Exists(MsiDatabaseManager.GetDatabase().GetSourcePath(file.FileKey.SafeToString(), true)))
                            {
                                StatusBarUpdateModel model = new StatusBarUpdateModel(DateTime.Now.ToString("HH:mm:ss"), "Failed to extract files.");
                                DependencyManager.Find<GenericStatusBarViewModel>().UpdateStatusBar(model);
                                throw new ExtractFilesException("Failed to extract files.");
                            }
                        }
                        ExplorerWrapper.OpenWinExplorer(MsiDatabaseManager.GetDatabase().GetSourcePath(files.First().FileKey, true), true);
                    }
                });
        }
        private bool CanExtractFiles()
        {
            // Enabled when the multi-selection holds any item.
            return SelectedFiles.IsNotEmpty();
        }

        #region Pro feature
        /// <summary>
        /// On license activation, raises a change for the four header properties so bound menu
        /// labels are read again.
        /// </summary>
        [EventListener(Event = typeof(LicenseActivatedEvent))]
        private void UpdateProFields()
        {
            OnPropertyChanged(nameof(ExtractFilesHeader));
            OnPropertyChanged(nameof(ExtractDirectoryHeader));
            OnPropertyChanged(nameof(EditPermissionsHeader));
            OnPropertyChanged(nameof(RemovePermissionsHeader));
        }
        #endregion

        /// <summary>
        /// Argument of MoveFilesCommand: the File table rows to move and the folder node to move
        /// them into.
        /// </summary>
        public class FileMoveInfo
        {
            public List<MsiDataRow> Files { get; } = new List<MsiDataRow>();
            public DirectoryTreeNode TargetDir { get; set; }
        }
    }
}
