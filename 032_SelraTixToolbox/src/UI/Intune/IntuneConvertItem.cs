/*
 * Represents one file in an Intune conversion list. It splits the path into a header (the file
 * name) and a description (the folder), and tracks progress, state, the output file and an error
 * message. The Open command acts on the state: it reveals the output in Explorer once converted,
 * shows the error once failed, and does nothing while opening or converting.
 */
using System.Diagnostics;
using System.IO;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using SelraTix.WinUI.Commons.Dialogs;

namespace SelraTix.Toolbox.UI.Intune;

internal partial class IntuneConvertItem : ObservableObject
{
	internal enum IntuneConvertItemState
	{
		Opening,
		Converting,
		Converted,
		Error
	}

	private readonly IDialogManager _dialogManager;

	[ObservableProperty]
	private string _fullPath;

	[ObservableProperty]
	private string _fileName;

	[ObservableProperty]
	private double _progress;

	[ObservableProperty]
	private IntuneConvertItemState _state;

	[ObservableProperty]
	private string _outputFile;

	[ObservableProperty]
	private string _error;

	[ObservableProperty]
	private string _header;

	[ObservableProperty]
	private string _description;

	public IntuneConvertItem(string fullPath, IDialogManager dialogManager)
	{
		_fullPath = fullPath;
		_header = Path.GetFileName(fullPath);
		_description = Path.GetDirectoryName(fullPath);
		_dialogManager = dialogManager;
	}

	[RelayCommand]
	private void Open()
	{
		if (State == IntuneConvertItemState.Converted)
		{
			// The "/select," argument opens the folder with OutputFile highlighted, and the quotes
			// keep paths with spaces intact. Disposing the Process object closes Explorer.
			using var process = Process.Start("explorer.exe", $"/select,\"{OutputFile}\"");
		}
		else if (State == IntuneConvertItemState.Error)
		{
			_dialogManager.ShowErrorAsync(Error);
		}
	}
}
