/*
 * Lets the registry editor accept files dragged onto it. Every drag is shown as a move. On drop, a
 * file list whose paths all end in .reg is handed to the editor view model's
 * ImportRegistryWithParamsCommand on the UI thread. A drop that carries no file list is ignored.
 */
using GongSolutions.Wpf.DragDrop;
using SelraTix.Commons;
using SelraTix.Presentation;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace SelraTix.UI.Registry
{
    /* Provides a DropTarget allowing a RegistryEditorViewModel to receive dragged, importable RegistryTreeViewNodes */
    internal class RegistryEditorViewModelDropTarget : IDropTarget
    {
        private readonly RegistryEditorViewModel _registryEditorViewModel;

        public RegistryEditorViewModelDropTarget(RegistryEditorViewModel registryEditorViewModel)
        {
            _registryEditorViewModel = registryEditorViewModel;
        }

        public void DragEnter(IDropInfo dropInfo) { }

        public void DragLeave(IDropInfo dropInfo) { }

        public void DragOver(IDropInfo dropInfo)
        {
            // Set for any dragged data; the only filtering happens in Drop.
            dropInfo.Effects = DragDropEffects.Move;
        }

        public void Drop(IDropInfo dropInfo)
        {
            var data = dropInfo.Data as DataObject;

            if (data != null && data.GetDataPresent(DataFormats.FileDrop))
            {
                var pathsToDrop = (System.Collections.Generic.ICollection<string>)data.GetData(DataFormats.FileDrop);
                // A single path with another extension rejects the whole drop before anything is
                // imported. The test ignores case, so A.REG passes, while a path with no extension
                // fails.
                if (pathsToDrop.Any(fileToDrop => !System.IO.Path.GetExtension(fileToDrop).Equals(".reg", StringComparison.OrdinalIgnoreCase)))
                {
                    throw new AppRuntimeException("Only \".reg\" files can be imported.");
                }

                // the drop won't complete until you return, must execute on UI thread, asynchronously.
                PresentationExtensions.RunOnUIThread(() =>
                {
                    _registryEditorViewModel.Commands.ImportRegistryWithParamsCommand.Execute(pathsToDrop);
                }, DispatcherPriority.Normal);
            }
        }

        public void DropHint(IDropHintInfo dropHintInfo) { }
    }
}
