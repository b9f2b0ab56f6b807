/*
 * Handles drag-and-drop onto the file editor's data grid for the GongSolutions WPF DragDrop
 * library. DragOver allows a move only in file editor mode, and only for files dragged from
 * Windows or for internal file nodes. Drop acts on files dragged from Windows and passes their
 * paths to the view model's AddDirectoriesAndFilesCommand, which needs a selected directory as the
 * target. A private helper searches the view model's directory tree for the node whose Items
 * contain a given file. The view model passed to the constructor is the only state.
 */
using System;
using System.Linq;
using GongSolutions.Wpf.DragDrop;
using SelraTix.Commons;
using SelraTix.Models;
using SelraTix.UI.FileEditor;

namespace SelraTix.ViewModels
{
    internal class FileEditorViewModelDataGridDropTarget : IDropTarget
    {
        private readonly FileEditorViewModel fileEditorViewModel;

        public FileEditorViewModelDataGridDropTarget(FileEditorViewModel fileEditorViewModel)
        {
            this.fileEditorViewModel = fileEditorViewModel;
        }

        public void DragOver(IDropInfo dropInfo)
        {
            // Effects starts as None, so any drag outside file editor mode, or with data not
            // matched below, is refused.
            dropInfo.Effects = System.Windows.DragDropEffects.None;

            if (fileEditorViewModel.IsFileEditorMode)
            {
                // dropping files from windows into parent directory
                var dataObject = dropInfo.Data as System.Windows.DataObject;
                // The as-cast gives null for payloads that are not a DataObject, such as internal
                // tree nodes, so the null check must come before the format query.
                if (dataObject != null && dataObject.GetDataPresent(System.Windows.DataFormats.FileDrop))
                {
                    dropInfo.Effects = System.Windows.DragDropEffects.Move;
                }
                else if (dropInfo.Data is DirectoryTreeNodeFile)
                {
                    // dropping internal files to directories within internal treestructure
                    dropInfo.Effects = System.Windows.DragDropEffects.Move;
                }
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            // we dropping some files from windows on selected directory
            var dataObject = dropInfo.Data as System.Windows.DataObject;
            if (dataObject != null && dataObject.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                // Dropped paths are added under the selected directory, so a drop with no
                // selection stops here with an AppRuntimeException and adds nothing.
                if (fileEditorViewModel.SelectedItem == null)
                    throw new AppRuntimeException("Cannot drop files in file editor as target directory is not selected. " +
                                                  "Please select target directory.");

                // WPF FileDrop data is an array of full paths, one per dropped file or folder.
                var sourcePathArray = (string[])dataObject.GetData(System.Windows.DataFormats.FileDrop);

                // CanExecute gets the same path array as Execute, so the command can turn down the
                // drop.
                if (fileEditorViewModel.AddDirectoriesAndFilesCommand.CanExecute(sourcePathArray))
                {
                    fileEditorViewModel.AddDirectoriesAndFilesCommand.Execute(sourcePathArray);
                }
            }
        }

        /// <summary>
        /// Returns the directory node whose Items contain the file, or null when no root tree holds
        /// it.
        /// </summary>
        private DirectoryTreeNode FindDirectoryForFile(DirectoryTreeNodeFile file)
        {
            DirectoryTreeNode result = null;
            foreach (var rootNode in fileEditorViewModel.DirectoryTree.GetRootNodes())
            {
                // The lambda cannot stop the walk, so if several nodes hold the file, result ends
                // as the last one visited.
                rootNode.WalkTreeDownWithAction(node =>
                {
                    if (node.Items.Contains(file))
                    {
                        result = node as DirectoryTreeNode;
                    }
                });

                // Checking after each root stops the search at the first root tree that holds the
                // file.
                if (result != null) break; // ended on root but contained result dont go further
            }

            return result;
        }
    }
}
