/*
 * Observable row for one intunewin file being unpacked, holding its path parts, progress, stage,
 * output folder and error text. Its Open command acts according to the current stage.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Dialogs;
using System.Diagnostics;
using System.IO;
namespace SelraTix.Toolbox.UI.Intune;

internal partial class IntuneExtractItem : ObservableObject
{
	internal enum IntuneExtractItemState
	{
		Opening,
		Decoding,
		Extracting,
		Extracted,
		Error
	}

	private readonly IDialogManager _dialogManager;
	[ObservableProperty]
	private string _fullPath;
	[ObservableProperty]
	private string _fileName;

	[ObservableProperty]
	private string _directoryName;

	[ObservableProperty]
	private double _progress;

	[ObservableProperty]
	private IntuneExtractItemState _state;

	[ObservableProperty]
	private string _outputDirectory;

	[ObservableProperty]
	private string _error;

	public IntuneExtractItem(string fullPath, IDialogManager dialogManager)
	{
		_fullPath = fullPath;
		_fileName = Path.GetFileName(fullPath);
		_directoryName = Path.GetDirectoryName(fullPath);
		_dialogManager = dialogManager;
	}

	[RelayCommand]
	private void Open()
	{
		// Only the Extracted and Error stages respond. An Extracted item opens its output folder
		// in Explorer, with the path quoted so spaces survive. An Error item shows its message in
		// a dialog. Every other stage does nothing.
		if (State == IntuneExtractItemState.Extracted)
		{
			using (Process.Start("explorer.exe", "\"" + OutputDirectory + "\""))
			{
			}
		}
		else if (State == IntuneExtractItemState.Error)
		{
			_dialogManager.ShowErrorAsync(Error);
		}
	}
}
