/*
 * Holds an Intune Win32 app's deployment requirements as a validated view model: install and
 * restart behavior, target architecture, minimum OS version, install timeout and whether available
 * uninstall is allowed. Editing works on a copy made by the private constructor. The copy is shown
 * through the dialog manager, and its values come back only when the primary button is chosen.
 * Architecture is a flags value kept in step with the selectable architecture items: toggling an
 * item changes the flags, and setting the flags reselects the items.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;
using Microsoft.Graph.Beta.Models;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.Intune;

internal partial class IntuneAppDeploymentRequirements : ObservableValidatorExt
{
    /// <summary>
    /// Passed on to every copy so an edited copy can open dialogs the same way.
    /// </summary>
    private readonly IDialogManager _dialogManager;
    
    public IReadOnlyCollection<RunAsAccountType> InstallationBehaviors => InstallationBehaviorsConfig;
    
    private static readonly IReadOnlyCollection<RunAsAccountType> InstallationBehaviorsConfig =
    [
        RunAsAccountType.System,
        RunAsAccountType.User
    ];

    [ObservableProperty] private bool _allowAvailableUninstall = true;

    [Required(ErrorMessage = "Install behavior is required.")]
    [NotifyDataErrorInfo]
    [ObservableProperty]
    private RunAsAccountType? _installationBehavior;

    public IReadOnlyCollection<Win32LobAppRestartBehavior> RestartBehaviors => RestartBehaviorsConfig;
    
    private static readonly IReadOnlyCollection<Win32LobAppRestartBehavior> RestartBehaviorsConfig =
    [
        Win32LobAppRestartBehavior.BasedOnReturnCode,
        Win32LobAppRestartBehavior.Allow,
        Win32LobAppRestartBehavior.Suppress,
        Win32LobAppRestartBehavior.Force
    ];

    [Required(ErrorMessage = "Restart behavior is required.")]
    [NotifyDataErrorInfo]
    [ObservableProperty]
    private Win32LobAppRestartBehavior? _restartBehavior;

    [Required(ErrorMessage = "Architecture is required.")]
    [NotifyDataErrorInfo]
    [ObservableProperty]
    private WindowsArchitecture? _architecture;

    [ObservableProperty] private ObservableCollection<IntuneAppArchitecture> _architectures;

    public IReadOnlyCollection<string> OsVersions => OsVersionsConfig;
    
    /// <summary>
    /// The constructor uses the first entry as the default minimum OS version.
    /// </summary>
    private static readonly IReadOnlyCollection<string> OsVersionsConfig =
    [
        "1607",
        "1703",
        "1709",
        "1803",
        "1809",
        "1903",
        "1909",
        "2004",
        "21H1",
        "2H20",
        
        "Windows10_21H2",
        "Windows10_22H2",
        
        "Windows11_21H2",
        "Windows11_22H2",
        "Windows11_23H2"
    ];

    [Required(ErrorMessage = "Min OS version is required.")]
    [NotifyDataErrorInfo]
    [ObservableProperty]
    private string _minOsVersion;

    [Required(ErrorMessage = "Install timeout is required.")]
    [RegularExpression(@"(^[1-9]\d*$)", ErrorMessage = "Install timeout must be a positive number and greater than 0.")]
    [NotifyDataErrorInfo]
    [ObservableProperty]
    private string _installationTimeout;
    
    public IntuneAppDeploymentRequirements(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
        _installationBehavior = RunAsAccountType.System;
        _restartBehavior = Win32LobAppRestartBehavior.Allow;
        _minOsVersion = OsVersions.First();
        _installationTimeout = "60";
        // Assigned to backing fields so no change handlers run here; _architecture stays null, so
        // the Required check fails until an architecture is picked.
        _architectures =
        [
            new IntuneAppArchitecture(WindowsArchitecture.X86, "x86"),
            new IntuneAppArchitecture(WindowsArchitecture.X64, "x64"),
            new IntuneAppArchitecture(WindowsArchitecture.Arm64, "Arm64")
        ];
        
        // Lets a change to any item's IsSelected update Architecture.
        foreach (var arch in _architectures)
            arch.PropertyChanged += IntuneAppArchitecture_PropertyChanged;
    }

    private IntuneAppDeploymentRequirements(IntuneAppDeploymentRequirements self)
    {
        _dialogManager = self._dialogManager;
        _installationBehavior = self._installationBehavior;
        _restartBehavior = self._restartBehavior;
        _architecture = self._architecture;
        // Builds new item objects for the copy, so selections made in the dialog don't reach this
        // instance's items until Edit writes Architecture back.
        _architectures = [..self._architectures.Select(arch => new IntuneAppArchitecture(arch))];
        _minOsVersion = self._minOsVersion;
        _installationTimeout = self._installationTimeout;
        _allowAvailableUninstall = self._allowAvailableUninstall;

        foreach (var arch in _architectures)
            arch.PropertyChanged += IntuneAppArchitecture_PropertyChanged;
    }

    [RelayCommand]
    private async Task Edit()
    {
        var editedModel = new IntuneAppDeploymentRequirements(this);

        // Validates up front so the dialog shows existing errors, such as a missing architecture,
        // as soon as it opens.
        editedModel.Validate();

        if (await _dialogManager.ShowDialogAsync(editedModel) == ContentDialogResult.Primary)
        {
            InstallationBehavior = editedModel.InstallationBehavior;
            RestartBehavior = editedModel.RestartBehavior;
            Architecture = editedModel.Architecture;
            MinOsVersion = editedModel.MinOsVersion;
            
            // An invalid timeout is dropped and the previous value kept, while the other fields
            // are copied back even if they fail validation.
            if (editedModel.GetErrors(nameof(InstallationTimeout)).IsEmpty())
                InstallationTimeout = editedModel.InstallationTimeout;
            
            AllowAvailableUninstall = editedModel.AllowAvailableUninstall;
        }
    }

    private void IntuneAppArchitecture_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Ignores events from other senders and changes to other properties.
        if (sender is not IntuneAppArchitecture arch || e.PropertyName != nameof(IntuneAppArchitecture.IsSelected))
            return;

        if (arch.IsSelected)
        {
            // Null counts as no flags: selecting X64 when nothing is set gives X64, then selecting
            // X86 gives X86 | X64.
            Architecture = (Architecture ?? WindowsArchitecture.None) | arch.Architecture;
        }
        else
        {
            Architecture &= ~arch.Architecture;
            // Null rather than None when nothing is left, so the Required error appears.
            if (Architectures.All(a => !a.IsSelected))
                Architecture = null;
        }
    }

    partial void OnArchitectureChanged(WindowsArchitecture? value)
    {
        foreach (var arch in Architectures)
        {
            // Setting IsSelected re-enters the item handler, which adds a bit the value already
            // has or removes one it lacks, so Architecture ends unchanged and the loop doesn't
            // recurse further.
            if (value is not null && value.Value.HasFlag(arch.Architecture))
                arch.IsSelected = true;
            else
                arch.IsSelected = false;
        }
    }
}
