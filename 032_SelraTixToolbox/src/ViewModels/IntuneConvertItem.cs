/*
 * View-model row for one file queued for conversion: the constructor splits the full path into
 * file name and folder, and the Open command acts on State, showing OutputFile selected in
 * Explorer once Converted or showing Error in a dialog after a failure.
 */
using System;
using System.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Wpf.Ui;
using Wpf.Ui.Extensions;

namespace SelraTix.Toolbox.ViewModels;

internal partial class IntuneConvertItem : ObservableObject
{
	private readonly IContentDialogService _contentDialogService;

	[ObservableProperty] private string _fullPath;

	[ObservableProperty] private string _fileName;

	[ObservableProperty] private string _directoryName;

	[ObservableProperty] private IntuneConvertItemState _state;

	[ObservableProperty] private string _outputFile;

	[ObservableProperty] private string _error;

	public IntuneConvertItem(string fullPath, IContentDialogService contentDialogService)
	{
		_fullPath = fullPath;
		_fileName = System.IO.Path.GetFileName(fullPath);
		_directoryName = System.IO.Path.GetDirectoryName(fullPath);
		_contentDialogService = contentDialogService;
	}

	[RelayCommand]
	private void Open()
	{
		// In the Opening or Converting state Open does nothing; the using block disposes the
		// returned Process handle at once without waiting for Explorer.
		if (State == IntuneConvertItemState.Converted)
			using (Process.Start("explorer.exe", @"/select,""" + OutputFile + @""""))
			{
			}
		else if (State == IntuneConvertItemState.Error)
		{
			var options = new SimpleContentDialogCreateOptions
			{
				Title = "Convert failed",
				Content = Error,
				CloseButtonText = "OK"
			};

			// The dialog task is discarded so the command returns immediately; with only an OK
			// button there is no result worth awaiting.
			_ = _contentDialogService.ShowSimpleDialogAsync(options);
		}
	}

	internal enum IntuneConvertItemState
	{
		Opening,
		Converting,
		Converted,
		Error
	}
}
