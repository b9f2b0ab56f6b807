/*
 * Handles drag-and-drop onto the file editor's directory tree view. DragOver allows a move, and
 * highlights the target, only in file editor mode and only onto a directory node: for files
 * dragged from Windows, for one or many internal file nodes, or for a directory that may legally
 * be moved there. Drop branches on the payload type. A moved directory gets a new Directory_Parent
 * in the MSI Directory table and is then revealed and selected. File nodes are bundled into a
 * FileMoveInfo for MoveFilesCommand, and Windows paths go to AddDirectoriesAndFilesCommand once
 * the target is selected. Drop casts TargetItem to DirectoryTreeNode with no check, so it depends
 * on the filtering done in DragOver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GongSolutions.Wpf.DragDrop;
using SelraTix.Adorners;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.Services;
using SelraTix.UI.FileEditor;

namespace SelraTix.ViewModels
{
    internal class FileEditorViewModelTreeViewDropTarget : IDropTarget
    {
        private readonly FileEditorViewModel fileEditorViewModel;

        public FileEditorViewModelTreeViewDropTarget(FileEditorViewModel fileEditorViewModel)
        {
            this.fileEditorViewModel = fileEditorViewModel;
        }

        public void DragOver(IDropInfo dropInfo)
        {
            // Starts as None, so any target or payload not matched below is refused.
            dropInfo.Effects = System.Windows.DragDropEffects.None;

            if (fileEditorViewModel.IsFileEditorMode && dropInfo.TargetItem is DirectoryTreeNode)
            {
                // dropping files from Windows 
                var dataObject = dropInfo.Data as System.Windows.DataObject;
                if (dataObject != null && dataObject.GetDataPresent(System.Windows.DataFormats.FileDrop))
                {
                    dropInfo.Effects = System.Windows.DragDropEffects.Move;
                    // Each accepting branch sets the highlight adorner, which marks the directory
                    // under the pointer as the drop target.
                    dropInfo.DropTargetAdorner = typeof(TreeViewDropTargetHighlightAdorner);
                }
                else if (dropInfo.Data is DirectoryTreeNodeFile || dropInfo.Data is IEnumerable<DirectoryTreeNodeFile>)
                {
                    // dropping files to directories within tree structure
                    dropInfo.Effects = System.Windows.DragDropEffects.Move;
                    dropInfo.DropTargetAdorner = typeof(TreeViewDropTargetHighlightAdorner);
                }
                else if (dropInfo.Data is DirectoryTreeNode sourceDirectory && !sourceDirectory.IsWindowsFolder &&
                        !ReferenceEquals(sourceDirectory, dropInfo.TargetItem) &&
                        !ReferenceEquals(sourceDirectory.Parent, dropInfo.TargetItem) && !(sourceDirectory is ErrorRootNode) &&
                        !IsWithinDirectory(dropInfo.TargetItem as DirectoryTreeNode, sourceDirectory))
                {
                    // dropping directories to directories within tree structure
                    dropInfo.Effects = System.Windows.DragDropEffects.Move;
                    dropInfo.DropTargetAdorner = typeof(TreeViewDropTargetHighlightAdorner);
                }
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            // maybe we are moving directory to another directory?
            if (dropInfo.Data is DirectoryTreeNode sourceDirectory && !(sourceDirectory is ErrorRootNode))
            {
                var targetDirectory = (DirectoryTreeNode)dropInfo.TargetItem;
                // This is computed before the reparenting. It is true only when the target is the
                // PUBLIC directory and holds no child directories and no files, so the moved
                // directory becomes its first content, and the public-folder custom action is then
                // added.
                bool isLastChildOfFileDirectory = targetDirectory.Directory == "PUBLIC" && targetDirectory.Children.IsEmpty() &&
                                                  targetDirectory.Items.IsEmpty(); // is parent public directory

                // Both rows are looked up by their Directory key. GetSingleResult gives null when
                // no row matches, which the next check uses for the target.
                var directoryTable = MsiDatabaseManager.GetDatabase().FindTable("Directory");
                var sourceDirectoryRow = directoryTable.FindRows().Where("Directory", sourceDirectory.Directory).GetSingleResult();
                var targetDirectoryRow = directoryTable.FindRows().Where("Directory", targetDirectory.Directory).GetSingleResult();

                // When the target has no row, one is inserted under TARGETDIR first, so the parent
                // key written next refers to an existing row.
                if (targetDirectoryRow == null) // wix folders can be dropped too!
                    fileEditorViewModel.InsertNewDirectory(directoryTable, targetDirectory.Directory, "TARGETDIR", targetDirectory.Directory);
                // Reparenting is this single column write. The node is then looked up again by
                // name, so the expansion and selection below act on the node the tree returns
                // after the change.
                sourceDirectoryRow["Directory_Parent"].Value = targetDirectory.Directory;

                sourceDirectory = fileEditorViewModel.DirectoryTree.GetNodeByDirName(sourceDirectory.Directory);

                if (isLastChildOfFileDirectory)
                    DependencyManager.Find<CustomActionService>().AddPublicFolderCustomAction();

                // Walking up expands and shows each ancestor, so the moved directory is visible in
                // its new place when it is selected.
                sourceDirectory.WalkTreeUpWithAction(next => { next.IsExpanded = true; next.IsVisible = true; });
                sourceDirectory.IsSelected = true;

                // A directory with no child directories is left collapsed.
                if (sourceDirectory.Children.Count == 0)
                    sourceDirectory.IsExpanded = false;
            }
            else if (dropInfo.Data is DirectoryTreeNodeFile fileDrop)
            {
                // Any open cell-editing window is cancelled before the files move.
                CloseFileEditingWindowsOnDrop();

                // we dropping some file from internal treeview on selected directory
                var targetDirectory = (DirectoryTreeNode)dropInfo.TargetItem;
                var move = new FileEditorViewModel.FileMoveInfo
                {
                    TargetDir = targetDirectory
                };
                // FileMoveInfo carries the target node and the table rows of the files; a single
                // dragged file gives a one-element list.
                move.Files.Add(fileDrop.Row);

                // CanExecute is called with null here, while Execute gets the filled FileMoveInfo.
                if (fileEditorViewModel.MoveFilesCommand.CanExecute(null))
                {
                    fileEditorViewModel.MoveFilesCommand.Execute(move);
                }

                targetDirectory.IsExpanded = true;
                targetDirectory.IsSelected = true;
            }
            else if (dropInfo.Data is IEnumerable<DirectoryTreeNodeFile> fileDrops)
            {
                CloseFileEditingWindowsOnDrop();

                // we dropping some files from internal treeview on selected directory
                var targetDirectory = (DirectoryTreeNode)dropInfo.TargetItem;
                var move = new FileEditorViewModel.FileMoveInfo
                {
                    TargetDir = targetDirectory
                };
                // Each dragged node contributes its Row, in the order the drag gave them.
                move.Files.AddRange(fileDrops.Select(df => df.Row).ToList());
                if (fileEditorViewModel.MoveFilesCommand.CanExecute(null))
                {
                    fileEditorViewModel.MoveFilesCommand.Execute(move);
                }

                targetDirectory.IsExpanded = true;
                targetDirectory.IsSelected = true;
            }
            else
            {
                // we dropping some files from windows on selected directory
                var dataObject = dropInfo.Data as System.Windows.DataObject;
                // The target is selected before the add command runs, because that command places
                // the paths under the selected directory.
                if (dataObject != null && dataObject.GetDataPresent(System.Windows.DataFormats.FileDrop))
                {
                    var sourcePathArray = (string[])dataObject.GetData(System.Windows.DataFormats.FileDrop);
                    var targetDirectory = ((DirectoryTreeNode)dropInfo.TargetItem);
                    targetDirectory.IsSelected = true;
                    if (fileEditorViewModel.AddDirectoriesAndFilesCommand.CanExecute(sourcePathArray))
                    {
                        fileEditorViewModel.AddDirectoriesAndFilesCommand.Execute(sourcePathArray);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when walking up from target meets source, and false for a null target. For
        /// example, with target A/B/C and source A, the walk reaches A and the result is true.
        /// </summary>
        private static bool IsWithinDirectory(DirectoryTreeNode target, DirectoryTreeNode source)
        {
            var found = false;
            target?.WalkTreeUpWithAction(next => { if (ReferenceEquals(next, source)) found = true; });
            return found;
        }

        private void CloseFileEditingWindowsOnDrop()
        {
            // close editor window on drag and drop updating
            var windowsToBeClosed = WindowManager.GetWindow<Views.BaseDataGridCellEditingControl>();
            // The null-conditional skips the cancel when no cell-editing window is open.
            windowsToBeClosed?.CancelEditing();
        }

        /// <summary>
        /// Returns the directory node whose Items contain the file, or null. Only the first root
        /// tree holding the file is searched to the end.
        /// </summary>
        private DirectoryTreeNode FindDirectoryForFile(DirectoryTreeNodeFile file)
        {
            DirectoryTreeNode result = null;
            foreach (var rootNode in fileEditorViewModel.DirectoryTree.GetRootNodes())
            {
                rootNode.WalkTreeDownWithAction(node =>
                {
                    if (node.Items.Contains(file))
                    {
                        result = node as DirectoryTreeNode;
                    }
                });

                if (result != null) break; // ended on root but contained result dont go further
            }

            return result;
        }
    }
}
