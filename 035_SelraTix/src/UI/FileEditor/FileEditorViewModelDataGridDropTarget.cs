/*
 * Handles drops onto the file editor's data grid. Drag-over allows a move only in file editor
 * mode, and only for shell file lists or a DirectoryTreeNodeFile. Drop acts only on shell file
 * lists, adding them to the selected directory through AddDirectoriesAndFilesCommand.
 */
using SelraTix.Commons;
using GongSolutions.Wpf.DragDrop;
using System.Windows;

namespace SelraTix.UI.FileEditor
{
    internal class FileEditorViewModelDataGridDropTarget : IDropTarget
    {
        private readonly FileEditorViewModel _fileEditorViewModel;

        public FileEditorViewModelDataGridDropTarget(FileEditorViewModel fileEditorViewModel)
        {
            _fileEditorViewModel = fileEditorViewModel;
        }

        /// <summary>
        /// Enter, leave and hint events need no handling.
        /// </summary>
        public void DragEnter(IDropInfo dropInfo)
        { }

        public void DragLeave(IDropInfo dropInfo)
        { }

        public void DragOver(IDropInfo dropInfo)
        {
            // Reset first, so every case that does not match refuses the drop.
            dropInfo.Effects = DragDropEffects.None;

            if (_fileEditorViewModel.IsFileEditorMode)
            {
                var data = dropInfo.Data as DataObject;

                if (data != null && data.GetDataPresent(DataFormats.FileDrop))
                {
                    dropInfo.Effects = DragDropEffects.Move;
                }
                else if (dropInfo.Data is DirectoryTreeNodeFile)
                {
                    dropInfo.Effects = DragDropEffects.Move;
                }
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            var data = dropInfo.Data as DataObject;

            if (data != null && data.GetDataPresent(DataFormats.FileDrop))
            {
                // Dropped paths go to the selected tree directory, so with no directory selected
                // the drop fails with an AppRuntimeException.
                if (_fileEditorViewModel.SelectedItem == null)
                {
                    throw new AppRuntimeException(@"Cannot drop files in file editor as target directory is not selected. Please select target directory.");
                }

                string[] dropPaths = (string[])data.GetData(DataFormats.FileDrop);

                // The command runs only if CanExecute accepts these paths.
                if (_fileEditorViewModel.AddDirectoriesAndFilesCommand.CanExecute(dropPaths))
                {
                    _fileEditorViewModel.AddDirectoriesAndFilesCommand.Execute(dropPaths);
                }
            }
        }

        public void DropHint(IDropHintInfo dropHintInfo)
        { }
    }
}
