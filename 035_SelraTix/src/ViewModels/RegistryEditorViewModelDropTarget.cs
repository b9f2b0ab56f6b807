/*
 * Lets .reg files be dropped onto the registry editor. DragOver always reports a move, and Drop
 * checks every dropped path before importing. It throws AppRuntimeException at the first path
 * without a .reg extension, so a mixed drop imports nothing. Otherwise the whole path array goes
 * to ImportRegistryWithParamsCommand on the UI thread.
 */
using System;
using System.IO;
using System.Windows;
using GongSolutions.Wpf.DragDrop;
using SelraTix.Commons;
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
	internal class RegistryEditorViewModelDropTarget : IDropTarget
	{
		private readonly RegistryEditorViewModel registryEditorViewModel;

		public RegistryEditorViewModelDropTarget(RegistryEditorViewModel registryEditorViewModel)
		{
			this.registryEditorViewModel = registryEditorViewModel;
		}

		public void DragOver(IDropInfo dropInfo)
		{
			// just enforce the copy/move logic, override defaults
			dropInfo.Effects = DragDropEffects.Move;
		}

		public void Drop(IDropInfo dropInfo)
		{
			var dataObject = dropInfo.Data as DataObject;
			if (dataObject != null && dataObject.GetDataPresent(DataFormats.FileDrop))
			{
				var pathsToDrop = (string[])dataObject.GetData(DataFormats.FileDrop);
				foreach (var pathToDrop in pathsToDrop)
				{
					// The comparison ignores case, so "a.REG" passes while "a.txt" stops the whole
					// drop.
					if (!Path.GetExtension(pathToDrop).Equals(".reg", StringComparison.OrdinalIgnoreCase))
						throw new AppRuntimeException("Only \".reg\" files can be imported.");
				}

				// The command gets all paths in one call.
				PresentationExtensions.RunOnUIThread(() => registryEditorViewModel.Commands.ImportRegistryWithParamsCommand.Execute(pathsToDrop), System.Windows.Threading.DispatcherPriority.Normal);
			}
		}
	}
}
