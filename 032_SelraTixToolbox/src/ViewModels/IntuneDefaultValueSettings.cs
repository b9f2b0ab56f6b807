/*
 * Holds the Intune default values (packager, owner, and PSADT v3/v4 install and uninstall
 * commands) read from the shared MptAppSettings, plus fixed suggestion lists for them. The Edit
 * command copies the current values into a second instance and shows that copy as the dialog
 * content. Only on Save does it write the edited values into the settings, persist them, and then
 * update this instance's properties. Cancelling leaves both the settings and this instance
 * untouched, because the dialog only ever changed the copy.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Toolbox.Config;
using Wpf.Ui;
using Wpf.Ui.Controls;
using Wpf.Ui.Extensions;

namespace SelraTix.Toolbox.ViewModels;

internal partial class IntuneDefaultValueSettings : ObservableObject
{
	private readonly IContentDialogService _contentDialogService;

	private readonly MptAppSettings _mptAppSettings;

	/// <summary>
	/// Key and display-label pairs shared by every instance through PredefinedValues; the immutable
	/// list keeps callers from changing them.
	/// </summary>
	public static readonly ImmutableList<KeyValuePair<string, string>> PredefinedValuesConfig =
		ImmutableList.Create(new[]
		{
			new KeyValuePair<string, string>("CurrentUserName", "Current user name"),
			new KeyValuePair<string, string>("PSADTAuthor", "PSADT Author"),
			new KeyValuePair<string, string>("PSADTPublisher", "PSADT Publisher")
		});

	/// <summary>
	/// Each of these four lists holds suggested command lines for one PSADT version and direction.
	/// They are only offered as choices through the matching properties and are never executed
	/// here.
	/// </summary>
	private static readonly IReadOnlyCollection<string> PSADTv3InstallCommandsConfig = new List<string>
	{
		@"Deploy-Application.exe",
		@"%SystemRoot%\System32\WindowsPowerShell\v1.0\PowerShell.exe -ExecutionPolicy Bypass -NoProfile -File Invoke-ServiceUI.ps1 -DeploymentType Install"
	}.AsReadOnly();

	private static readonly IReadOnlyCollection<string> PSADTv3UninstallCommandsConfig = new List<string>
	{
		@"Deploy-Application.exe -DeploymentType 'Uninstall'",
		@"%SystemRoot%\System32\WindowsPowerShell\v1.0\PowerShell.exe -ExecutionPolicy Bypass -NoProfile -File Invoke-ServiceUI.ps1 -DeploymentType Uninstall"
	}.AsReadOnly();


	private static readonly IReadOnlyCollection<string> PSADTv4InstallCommandsConfig = new List<string>
	{
		@"Invoke-AppDeployToolkit.exe",
		@"%SystemRoot%\System32\WindowsPowerShell\v1.0\PowerShell.exe -ExecutionPolicy Bypass -NoProfile -File Invoke-ServiceUI.ps1 -DeploymentType Install"
	}.AsReadOnly();

	private static readonly IReadOnlyCollection<string> PSADTv4UninstallCommandsConfig = new List<string>
	{
		@"Invoke-AppDeployToolkit.exe -DeploymentType 'Uninstall'",
		@"%SystemRoot%\System32\WindowsPowerShell\v1.0\PowerShell.exe -ExecutionPolicy Bypass -NoProfile -File Invoke-ServiceUI.ps1 -DeploymentType Uninstall"
	}.AsReadOnly();

	[ObservableProperty] private string _packagerValue;

	[ObservableProperty] private string _ownerValue;

	[ObservableProperty] private string _psadtV3InstallCommand;

	[ObservableProperty] private string _psadtV3UninstallCommand;

	[ObservableProperty] private string _psadtV4InstallCommand;

	[ObservableProperty] private string _psadtV4UninstallCommand;

	/// <summary>
	/// Keeps a reference to the settings object so that Edit later writes back into this same
	/// object rather than a copy.
	/// </summary>
	public IntuneDefaultValueSettings(MptAppSettings mptAppSettings, IContentDialogService contentDialogService)
	{
		_mptAppSettings = mptAppSettings;
		_contentDialogService = contentDialogService;

		_packagerValue = _mptAppSettings.Intune.DefaultValues.PackagerValue;
		_ownerValue = _mptAppSettings.Intune.DefaultValues.OwnerValue;
		_psadtV3InstallCommand = _mptAppSettings.Intune.DefaultValues.PSADTv3InstallCommand;
		_psadtV3UninstallCommand = _mptAppSettings.Intune.DefaultValues.PSADTv3UninstallCommand;
		_psadtV4InstallCommand = _mptAppSettings.Intune.DefaultValues.PSADTv4InstallCommand;
		_psadtV4UninstallCommand = _mptAppSettings.Intune.DefaultValues.PSADTv4UninstallCommand;
	}

	/// <summary>
	/// Copy constructor used by Edit. It takes values from self's current properties rather than
	/// from the settings, and it shares the same settings and dialog service.
	/// </summary>
	private IntuneDefaultValueSettings(IntuneDefaultValueSettings self, MptAppSettings mptAppSettings,
		IContentDialogService contentDialogService)
	{
		_mptAppSettings = mptAppSettings;
		_contentDialogService = contentDialogService;

		_packagerValue = self.PackagerValue;
		_ownerValue = self.OwnerValue;
		_psadtV3InstallCommand = self.PsadtV3InstallCommand;
		_psadtV3UninstallCommand = self.PsadtV3UninstallCommand;
		_psadtV4InstallCommand = self.PsadtV4InstallCommand;
		_psadtV4UninstallCommand = self.PsadtV4UninstallCommand;
	}

	public ImmutableList<KeyValuePair<string, string>> PredefinedValues => PredefinedValuesConfig;

	public IReadOnlyCollection<string> PSADTv3InstallCommands => PSADTv3InstallCommandsConfig;

	public IReadOnlyCollection<string> PSADTv3UninstallCommands => PSADTv3UninstallCommandsConfig;

	public IReadOnlyCollection<string> PSADTv4InstallCommands => PSADTv4InstallCommandsConfig;

	public IReadOnlyCollection<string> PSADTv4UninstallCommands => PSADTv4UninstallCommandsConfig;

	[RelayCommand]
	private async Task Edit()
	{
		// The dialog binds to this copy, so typing in the dialog cannot change this instance
		// before Save is pressed.
		var editedSettings = new IntuneDefaultValueSettings(this, _mptAppSettings, _contentDialogService);
		var options = new SimpleContentDialogCreateOptions
		{
			Title = "Edit Intune default value settings",
			Content = editedSettings,
			PrimaryButtonText = "Save",
			CloseButtonText = "Cancel"
		};

		// Only the primary (Save) button commits. Cancel or any other way of closing gives a
		// different result, and the copy is simply dropped.
		if (await _contentDialogService.ShowSimpleDialogAsync(options) == ContentDialogResult.Primary)
		{
			var packagerValue = editedSettings.PackagerValue;
			var ownerValue = editedSettings.OwnerValue;
			var psadtV3InstallCommand = editedSettings.PsadtV3InstallCommand;
			var psadtV3UninstallCommand = editedSettings.PsadtV3UninstallCommand;
			var psadtV4InstallCommand = editedSettings.PsadtV4InstallCommand;
			var psadtV4UninstallCommand = editedSettings.PsadtV4UninstallCommand;

			_mptAppSettings.Intune.DefaultValues.PackagerValue = packagerValue;
			_mptAppSettings.Intune.DefaultValues.OwnerValue = ownerValue;
			_mptAppSettings.Intune.DefaultValues.PSADTv3InstallCommand = psadtV3InstallCommand;
			_mptAppSettings.Intune.DefaultValues.PSADTv3UninstallCommand = psadtV3UninstallCommand;
			_mptAppSettings.Intune.DefaultValues.PSADTv4InstallCommand = psadtV4InstallCommand;
			_mptAppSettings.Intune.DefaultValues.PSADTv4UninstallCommand = psadtV4UninstallCommand;
			// Save is called after all six assignments, so one call persists the whole edited set.
			_mptAppSettings.Intune.Save();

			// Assigning through the generated properties rather than the fields raises
			// PropertyChanged, so bound views show the saved values.
			OwnerValue = editedSettings.OwnerValue;
			PackagerValue = editedSettings.PackagerValue;
			PsadtV3InstallCommand = editedSettings.PsadtV3InstallCommand;
			PsadtV3UninstallCommand = editedSettings.PsadtV3UninstallCommand;
			PsadtV4InstallCommand = editedSettings.PsadtV4InstallCommand;
			PsadtV4UninstallCommand = editedSettings.PsadtV4UninstallCommand;
		}
	}
}
