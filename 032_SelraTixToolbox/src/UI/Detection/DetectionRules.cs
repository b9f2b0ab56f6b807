/*
 * Keeps the editable list of app detection rules and the commands that add or delete them through
 * dialogs. Each add command builds a new rule view model, shows it in a dialog and appends it only
 * when the primary button is pressed. Every change to the list revalidates, refreshes the add
 * commands' enabled state and expands the section once rules exist, so the CanAdd checks stay
 * current.
 */
namespace SelraTix.Toolbox.UI.Detection;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;
using System.Collections.ObjectModel;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml;

internal partial class DetectionRules : ObservableValidatorExt
{
    private readonly IDialogManager _dialogManager;

    private readonly ObservableCollection<IAppDetectionRule> _detectionRules;

    [ObservableProperty] private bool _detectionExpanded = true;

    public DetectionRules(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;

        _detectionRules = [];
        // Without these NotifyCanExecuteChanged calls, the add buttons would keep the enabled
        // state they had before the list changed.
        _detectionRules.CollectionChanged += (s, e) =>
        {
            Validate();
            AddMsiRuleCommand.NotifyCanExecuteChanged();
            AddRegRuleCommand.NotifyCanExecuteChanged();
            AddFileRuleCommand.NotifyCanExecuteChanged();
            AddScriptRuleCommand.NotifyCanExecuteChanged();

            if (_detectionRules.Count > 0)
                DetectionExpanded = true;
        };
    }

    [NotEmptyCollection]
    public ObservableCollection<IAppDetectionRule> Rules => _detectionRules;

    [RelayCommand(CanExecute = nameof(CanAddMsiRule))]
    private async Task AddMsiRule()
    {
        var vm = new MsiDetectionRule(_dialogManager);
        if (await _dialogManager.ShowDialogAsync(vm) == ContentDialogResult.Primary)
            Rules.Add(vm);
    }

    /// <summary>
    /// Allows at most one MSI rule, none next to a script rule, and at most 25 rules in total; for
    /// example, with 24 registry or file rules and no MSI rule it returns true, and with 25 rules
    /// it returns false.
    /// </summary>
    private bool CanAddMsiRule()
        => !Rules.Any(r => r is MsiDetectionRule)
        && !Rules.Any(r => r is ScriptDetectionRule)
        && Rules.Count < 25;

    [RelayCommand(CanExecute = nameof(CanAddRule))]
    private async Task AddRegRule()
    {
        var vm = new RegistryDetectionRule(_dialogManager);

        if (await _dialogManager.ShowDialogAsync(vm) == ContentDialogResult.Primary)
            Rules.Add(vm);
    }

    [RelayCommand(CanExecute = nameof(CanAddRule))]
    private async Task AddFileRule()
    {
        var vm = new FileDetectionRule(_dialogManager);

        if (await _dialogManager.ShowDialogAsync(vm) == ContentDialogResult.Primary)
            Rules.Add(vm);
    }

    private bool CanAddRule()
        => !Rules.Any(r => r is ScriptDetectionRule) && Rules.Count < 25;

    [RelayCommand(CanExecute = nameof(CanAddScriptRule))]
    private async Task AddScriptRule()
    {
        var vm = new ScriptDetectionRule(_dialogManager);
        if (await _dialogManager.ShowDialogAsync(vm) == ContentDialogResult.Primary)
            Rules.Add(vm);
    }

    /// <summary>
    /// A script rule can only be the sole rule, because it is allowed only on an empty list, and
    /// once it is present CanAddRule and CanAddMsiRule both return false.
    /// </summary>
    private bool CanAddScriptRule()
        => Rules.Count == 0;

    [RelayCommand]
    private async Task DeleteRule(IAppDetectionRule rule)
    {
        // The rule is removed only after confirmation, and the removal raises CollectionChanged,
        // which revalidates and re-enables the add commands.
        if (await _dialogManager.ShowDeleteConfirmation() == ContentDialogResult.Primary)
            _detectionRules.Remove(rule);
    }
}
