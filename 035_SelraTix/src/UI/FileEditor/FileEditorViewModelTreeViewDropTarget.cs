/*
 * Handles drops onto the file editor's directory tree. Drag-over allows a move, with a highlight
 * adorner, only in file editor mode and only onto a DirectoryTreeNode that is not a placeholder
 * root. It accepts shell file lists, file items, or a directory node whose move would not nest it
 * inside itself. Drop re-parents a directory by editing its Directory row, moves file items
 * through MoveFilesCommand, or adds shell paths through AddDirectoriesAndFilesCommand, then
 * expands and selects the affected node.
 */
using SelraTix.Adorners;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Msi.Builder;
using GongSolutions.Wpf.DragDrop;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SelraTix.Presentation;
using SelraTix.Views;

namespace SelraTix.UI.FileEditor
{
    internal class FileEditorViewModelTreeViewDropTarget : IDropTarget
    {
        private readonly FileEditorViewModel _fileEditorViewModel;

        public FileEditorViewModelTreeViewDropTarget(FileEditorViewModel fileEditorViewModel)
        {
            _fileEditorViewModel = fileEditorViewModel;
        }

        public void DragEnter(IDropInfo dropInfo)
        { }

        public void DragLeave(IDropInfo dropInfo)
        { }

        public void DragOver(IDropInfo dropInfo)
        {
            dropInfo.Effects = DragDropEffects.None;

            if (!_fileEditorViewModel.IsFileEditorMode || !(dropInfo.TargetItem is DirectoryTreeNode))
            {
                return;
            }

            if (dropInfo.Data is ErrorRootNode || dropInfo.Data is RecursiveConnectedNode
                || dropInfo.TargetItem is ErrorRootNode || dropInfo.TargetItem is RecursiveConnectedNode)
            {
                return;
            }

            var data = dropInfo.Data as DataObject;

            if (data != null && data.GetDataPresent(DataFormats.FileDrop))
            {
                dropInfo.Effects = DragDropEffects.Move;
                dropInfo.DropTargetAdorner = typeof(TreeViewDropTargetHighlightAdorner);
            }
            else if (dropInfo.Data is DirectoryTreeNodeFile || dropInfo.Data is IEnumerable<DirectoryTreeNodeFile>)
            {
                dropInfo.Effects = DragDropEffects.Move;
                dropInfo.DropTargetAdorner = typeof(TreeViewDropTargetHighlightAdorner);
            }
            else
            {
                var dirTreeNode = dropInfo.Data as DirectoryTreeNode;

                if (dirTreeNode != null)
                {
                    var targetNode = dropInfo.TargetItem as DirectoryTreeNode;

                    // A directory may move only if it is not a predefined Windows folder, is not
                    // the target itself, is not already the target's child, and the target's
                    // MsiTargetPath does not start with its own. Example: dragging [TARGETDIR]App
                    // onto [TARGETDIR]App\Bin is refused, because App would end up inside itself.
                    bool bCanDrop = targetNode != null && !dirTreeNode.IsWindowsFolder && dirTreeNode != targetNode
                                    && dirTreeNode.Parent != targetNode
                                    && targetNode.MsiTargetPath.IndexOf(dirTreeNode.MsiTargetPath) != 0;

                    if (bCanDrop)
                    {
                        dropInfo.Effects = DragDropEffects.Move;
                        dropInfo.DropTargetAdorner = typeof(TreeViewDropTargetHighlightAdorner);
                    }
                }
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            var dirTreeNode = dropInfo.Data as DirectoryTreeNode;

            if (dirTreeNode != null && !(dirTreeNode is ErrorRootNode))
            {
                var targetDirTreeNode = ((DirectoryTreeNode)dropInfo.TargetItem);
                // Measured before the row changes, so the public folder custom action is added
                // only when this drop is the first content placed into an empty PUBLIC node.
                var isPublicFolderEmpty = targetDirTreeNode.Directory == "PUBLIC" 
                    && targetDirTreeNode.Children.IsEmpty() 
                    && targetDirTreeNode.Items.IsEmpty();

                var table = MsiDatabaseManager.GetDatabase().FindTable("Directory");
                var movedDirectoryRow = table.FindRows().Where("Directory", dirTreeNode.Directory).GetSingleResult();

                // A target that has no Directory row yet gets one inserted, passing TARGETDIR,
                // before the moved row is pointed at its key.
                if (table.FindRows().Where("Directory", targetDirTreeNode.Directory).GetSingleResult() == null)
                {
                    _fileEditorViewModel.InsertNewDirectory(table, targetDirTreeNode.Directory,
                            "TARGETDIR", targetDirTreeNode.Directory);
                }

                // Re-parenting is done by this single cell change on the moved row.
                movedDirectoryRow["Directory_Parent"].Value = targetDirTreeNode.Directory;

                // The node is looked up again by key in the view model's DirectoryTree, and
                // everything after this line works on that instance.
                dirTreeNode = _fileEditorViewModel.DirectoryTree.GetNodeByDirName(dirTreeNode.Directory);

                if (isPublicFolderEmpty)
                {
                    DependencyManager.Find<CustomActionService>().AddPublicFolderCustomAction();
                }

                // Expands and shows every node on the upward walk, so the moved directory is
                // visible when it is selected.
                dirTreeNode.WalkTreeUpWithAction((next) =>
                {
                    next.IsExpanded = true;
                    next.IsVisible = true;
                });

                dirTreeNode.IsSelected = true;

                // A childless node is collapsed again after the walk expanded it.
                if (dirTreeNode.Children.Count == 0)
                {
                    dirTreeNode.IsExpanded = false;
                }
            }
            else
            {
                var file = dropInfo.Data as DirectoryTreeNodeFile;

                if (file != null)
                {
                    // Any open cell-editing window is cancelled before the move.
                    CloseFileEditingWindowsOnDrop();

                    var targetDirTreeNode = ((DirectoryTreeNode)dropInfo.TargetItem);
                    // One file becomes a single-row FileMoveInfo; the multi-file branch below
                    // builds the same thing from every dragged item.
                    var fileMoveInfo = new FileEditorViewModel.FileMoveInfo();

                    fileMoveInfo.TargetDir = targetDirTreeNode;
                    fileMoveInfo.Files.Add(file.Row);

                    // CanExecute is asked with null, while Execute gets the move info.
                    if (_fileEditorViewModel.MoveFilesCommand.CanExecute(null))
                    {
                        _fileEditorViewModel.MoveFilesCommand.Execute(fileMoveInfo);
                    }

                    targetDirTreeNode.IsExpanded = true;
                    targetDirTreeNode.IsSelected = true;
                }
                else
                {
                    var files = dropInfo.Data as IEnumerable<DirectoryTreeNodeFile>;

                    if (files != null)
                    {
                        CloseFileEditingWindowsOnDrop();

                        var targetDirTreeNode = ((DirectoryTreeNode)dropInfo.TargetItem);
                        var fileMoveInfo = new FileEditorViewModel.FileMoveInfo();

                        fileMoveInfo.TargetDir = targetDirTreeNode;
                        fileMoveInfo.Files.AddRange(files.Select(df => df.Row));

                        if (_fileEditorViewModel.MoveFilesCommand.CanExecute(null))
                        {
                            _fileEditorViewModel.MoveFilesCommand.Execute(fileMoveInfo);
                        }

                        targetDirTreeNode.IsExpanded = true;
                        targetDirTreeNode.IsSelected = true;
                    }
                    else
                    {
                        var data = dropInfo.Data as DataObject;

                        if (data != null && data.GetDataPresent(DataFormats.FileDrop))
                        {
                            // The target node is selected before the command runs, so the tree
                            // selection names the drop target.
                            string[] dropPaths = (string[])data.GetData(DataFormats.FileDrop);

                            ((DirectoryTreeNode)dropInfo.TargetItem).IsSelected = true;

                            if (_fileEditorViewModel.AddDirectoriesAndFilesCommand.CanExecute(dropPaths))
                            {
                                _fileEditorViewModel.AddDirectoriesAndFilesCommand.Execute(dropPaths);
                            }
                        }
                    }
                }
            }
        }

        public void DropHint(IDropHintInfo dropHintInfo)
        { }

        private void CloseFileEditingWindowsOnDrop()
        {
            // Does nothing when GetWindow returns null, meaning no cell-editing window is open.
            WindowManager.GetWindow<BaseDataGridCellEditingControl>()?.CancelEditing();
        }
    }
}
