/*
 * Holds the editable default values used when packaging Intune apps: packager and owner, install
 * and uninstall commands for PSADT versions 3 and 4, and group assignments. The constructor loads
 * these values from the package template settings. The Edit command copies the model and shows the
 * copy in a dialog. Only on the primary result does it write the copy's values back to the
 * settings, save them and refresh the observable properties. Packager and owner each keep a stored
 * key and a display text, kept in step through the predefined key/label pairs.
 */
using System.Collections.Immutable;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Commons;
using SelraTix.Intune.Config;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.Intune;

internal partial class IntuneAppTemplate : ObservableObject
{
    /// <summary>
    /// Key is what gets stored in settings and Value is the label shown to the user; the
    /// constructor and change handlers map between them, e.g. stored "PSADTAuthor" shows as "PSADT
    /// Author".
    /// </summary>
    public static readonly ImmutableList<KeyValuePair<string, string>> PredefinedValuesConfig =
    [
        new KeyValuePair<string, string>("CurrentUserName", "Current user name"),
        new KeyValuePair<string, string>("PSADTAuthor", "PSADT Author"),
        new KeyValuePair<string, string>("PSADTPublisher", "PSADT Publisher"),
    ];

    /// <summary>
    /// Labels only, in the same order as the pairs, for offering as choices.
    /// </summary>
    public static readonly ImmutableList<string> PredefinedDisplayValuesConfig =
    [
        .. PredefinedValuesConfig.Select((entry) => entry.Value).ToArray()
    ];

    /// <summary>
    /// Suggested command lines; the second entry is one string joined with + across two source
    /// lines.
    /// </summary>
    private static readonly ImmutableList<string> PSADTv3InstallCommandsConfig =
    [
        "Deploy-Application.exe",
        @"%SystemRoot%\System32\WindowsPowerShell\v1.0\PowerShell.exe -ExecutionPolicy Bypass -NoProfile -File Invoke-ServiceUI.ps1"
        + @" -DeploymentType Install",
    ];

    private static readonly ImmutableList<string> PSADTv3UninstallCommandsConfig =
    [
        @"Deploy-Application.exe -DeploymentType Uninstall",
        @"%SystemRoot%\System32\WindowsPowerShell\v1.0\PowerShell.exe -ExecutionPolicy Bypass -NoProfile -File Invoke-ServiceUI.ps1"
        + @" -DeploymentType Uninstall",
    ];

    private static readonly ImmutableList<string> PSADTv4InstallCommandsConfig =
    [
        @"Invoke-AppDeployToolkit.exe",
    ];

    private static readonly ImmutableList<string> PSADTv4UninstallCommandsConfig =
    [
        @"Invoke-AppDeployToolkit.exe -DeploymentType Uninstall",
    ];

    /// <summary>
    /// Persisted defaults read in the constructor and written back by Edit; exposed as Settings.
    /// </summary>
    private readonly IIntunePackageTemplateSettings _intuneDefaultValuesSettings;

    private readonly IDialogManager _dialogManager;

    private readonly IntuneSettings _intuneSettings;

    [ObservableProperty]
    private string _packagerValue;

    [ObservableProperty]
    private string _packagerValueText;

    [ObservableProperty]
    private string _ownerValue;

    [ObservableProperty]
    private string _ownerValueText;

    [ObservableProperty]
    private string _psadtV3InstallCommand;

    [ObservableProperty]
    private string _psadtV3UninstallCommand;

    [ObservableProperty]
    private string _psadtV4InstallCommand;

    [ObservableProperty]
    private string _psadtV4UninstallCommand;

    [ObservableProperty]
    private IntuneAppGroupAssignmentsTemplate _groupAssignments;

    public IntuneAppTemplate(IntuneSettings intuneSettings, IIntunePackageTemplateSettings intunePackageTemplateSettings, IDialogManager dialogManager)
    {
        _intuneSettings = intuneSettings;
        _intuneDefaultValuesSettings = intunePackageTemplateSettings;
        _dialogManager = dialogManager;

        _packagerValue = intunePackageTemplateSettings.PackagerValue;
        // KeyValuePair is a struct, so when no key matches, FirstOrDefault yields a pair whose
        // Value is null and ?? falls back to the raw value. "PSADTPublisher" gives "PSADT
        // Publisher", while "build-team" stays "build-team". Fields are set directly here, so the
        // text-changed handlers do not run.
        _packagerValueText = PredefinedValuesConfig.FirstOrDefault((entry) => entry.Key.Equals(_packagerValue)).Value ?? _packagerValue;
        _ownerValue = intunePackageTemplateSettings.OwnerValue;
        _ownerValueText = PredefinedValuesConfig.FirstOrDefault((entry) => entry.Key.Equals(_ownerValue)).Value ?? _ownerValue;
        _psadtV3InstallCommand = intunePackageTemplateSettings.PSADTv3InstallCommand;
        _psadtV3UninstallCommand = intunePackageTemplateSettings.PSADTv3UninstallCommand;
        _psadtV4InstallCommand = intunePackageTemplateSettings.PSADTv4InstallCommand;
        _psadtV4UninstallCommand = intunePackageTemplateSettings.PSADTv4UninstallCommand;
        _groupAssignments = new IntuneAppGroupAssignmentsTemplate(dialogManager, intuneSettings, intunePackageTemplateSettings);
    }

    /// <summary>
    /// Builds the working copy for the edit dialog: the strings are copied field by field, so
    /// dialog edits leave this instance unchanged until Edit copies them back. The settings object
    /// and dialog manager are shared with the source.
    /// </summary>
    public IntuneAppTemplate(IntuneAppTemplate self)
    {
        _intuneDefaultValuesSettings = self._intuneDefaultValuesSettings;
        _dialogManager = self._dialogManager;
        _packagerValue = self._packagerValue;
        _packagerValueText = self._packagerValueText;
        _ownerValue = self._ownerValue;
        _ownerValueText = self._ownerValueText;
        _psadtV3InstallCommand = self._psadtV3InstallCommand;
        _psadtV3UninstallCommand = self._psadtV3UninstallCommand;
        _psadtV4InstallCommand = self._psadtV4InstallCommand;
        _psadtV4UninstallCommand = self._psadtV4UninstallCommand;
    }

    public IIntunePackageTemplateSettings Settings => _intuneDefaultValuesSettings;

    public ImmutableList<string> PredefinedValues => PredefinedDisplayValuesConfig;

    public ImmutableList<string> PSADTv3InstallCommands => PSADTv3InstallCommandsConfig;

    public ImmutableList<string> PSADTv3UninstallCommands => PSADTv3UninstallCommandsConfig;

    public ImmutableList<string> PSADTv4InstallCommands => PSADTv4InstallCommandsConfig;

    public ImmutableList<string> PSADTv4UninstallCommands => PSADTv4UninstallCommandsConfig;

    [RelayCommand]
    private async Task Edit()
    {
        IntuneAppTemplate editedModel = new(this);
        // Any result other than Primary discards the copy and writes nothing.
        if (await _dialogManager.ShowDialogAsync(editedModel) == ContentDialogResult.Primary)
        {
            // Settings take the copy's stored keys, not its display texts, and are then persisted.
            _intuneDefaultValuesSettings.PackagerValue = editedModel.PackagerValue;
            _intuneDefaultValuesSettings.OwnerValue = editedModel.OwnerValue;
            _intuneDefaultValuesSettings.PSADTv3InstallCommand = editedModel.PsadtV3InstallCommand;
            _intuneDefaultValuesSettings.PSADTv3UninstallCommand = editedModel.PsadtV3UninstallCommand;
            _intuneDefaultValuesSettings.PSADTv4InstallCommand = editedModel.PsadtV4InstallCommand;
            _intuneDefaultValuesSettings.PSADTv4UninstallCommand = editedModel.PsadtV4UninstallCommand;
            _intuneSettings.Save(true, false);

            // Observable properties are refreshed afterwards so bound UI shows the accepted
            // values. Setting PackagerValueText on the next line reruns its change handler, which
            // derives PackagerValue from that same text again.
            PackagerValue = editedModel.PackagerValue;
            PackagerValueText = editedModel.PackagerValueText;
            OwnerValue = editedModel.OwnerValue;
            OwnerValueText = editedModel.OwnerValueText;
            PsadtV3InstallCommand = editedModel.PsadtV3InstallCommand;
            PsadtV3UninstallCommand = editedModel.PsadtV3UninstallCommand;
            PsadtV4InstallCommand = editedModel.PsadtV4InstallCommand;
            PsadtV4UninstallCommand = editedModel.PsadtV4UninstallCommand;
        }
    }

    /// <summary>
    /// Maps a chosen or typed label back to the value to store. Picking "Current user name" sets
    /// PackagerValue to "CurrentUserName", while text that matches no label is stored as typed.
    /// </summary>
    partial void OnPackagerValueTextChanged(string value)
    {
        string? predefinedKey = PredefinedValuesConfig.Where((e) => e.Value.Equals(value)).Select((e) => e.Key).FirstOrDefault();
        if (predefinedKey.IsNotEmpty())
        {
            PackagerValue = predefinedKey;
        }
        else
        {
            PackagerValue = value;
        }
    }

    partial void OnOwnerValueTextChanged(string value)
    {
        // Same label-to-key mapping as the packager handler, applied to the owner value.
        string? predefinedKey = PredefinedValuesConfig.Where((e) => e.Value.Equals(value)).Select((e) => e.Key).FirstOrDefault();
        if (predefinedKey.IsNotEmpty())
        {
            OwnerValue = predefinedKey;
        }
        else
        {
            OwnerValue = value;
        }
    }
}
