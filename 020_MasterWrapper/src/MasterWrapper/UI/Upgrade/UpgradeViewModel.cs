using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.AppDeployToolkit;
using SelraTix.WinUI.Commons.Dialogs;
using MasterWrapper.UI.MainMenu;
using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Upgrade;

/// <summary>
/// The Upgrade page: the actions that remove older versions before installing (by MSI product code,
/// by MSI product name, by an uninstall EXE). An action is opened on the Upgrade action page and
/// reaches the script when saved there; leaving it with unsaved changes asks first.
/// </summary>
internal partial class UpgradeViewModel : AbstractAppDeployToolkitViewModel
{
    private readonly IDialogManager _dialogManager;
    private IUpgradeActions? _upgradeActions;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(NavigatingFromCommand))]
    private BaseUpgradeActionViewModel? _selectedAction;

    public UpgradeViewModel(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
    }

    public ObservableCollection<BaseUpgradeActionViewModel> Actions { get; } = [];

    /// <summary>
    /// True while the selected action is new, i.e. not in the list yet.
    /// </summary>
    public bool IsNewAction => SelectedAction is not null && !Actions.Contains(SelectedAction);

    protected override void DoRead(AppDeployToolkitProject project, ProjectAction projectAction)
    {
        _upgradeActions = project.DeployApplicationPs1File.PreInstall!.Upgrade;
        Actions.Clear();
        foreach (var action in _upgradeActions.Actions)
        {
            if (CreateViewModel(action) is { } viewModel)
            {
                Actions.Add(viewModel);
            }
        }

        SelectedAction = null;
    }

    protected override void DoWrite(AppDeployToolkitProject project)
    {
        _upgradeActions!.Actions = Actions.Select(action => action.PSADTUpgradeAction).ToList();
    }

    protected override void DoReset()
    {
        _upgradeActions = null;
        Actions.Clear();
        SelectedAction = null;
    }

    protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
    {
        return project.DeployApplicationPs1File.PreInstall is IPreInstallScript { Upgrade: not null };
    }

    [RelayCommand]
    private void AddRemoveMsiUsingProductCode() => OpenNew(_upgradeActions!.NewRemoveMsiUsingProductCodeScript());

    [RelayCommand]
    private void AddRemoveMsiUsingProductName() => OpenNew(_upgradeActions!.NewRemoveMsiUsingProductNameScript());

    [RelayCommand]
    private void AddRemoveExeUsingCommandLine() => OpenNew(_upgradeActions!.NewRemoveExeUsingCommandLineScript());

    [RelayCommand]
    private void Open(BaseUpgradeActionViewModel action)
    {
        SelectedAction = action;
        Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Upgrade_Action)).Response.Name = action.Description;
    }

    /// <summary>
    /// Writes the selected action into the script when it is valid; a new action joins the list.
    /// </summary>
    [RelayCommand]
    private void Save()
    {
        var action = SelectedAction;
        if (action is null)
        {
            return;
        }

        action.Validate();
        if (action.HasErrors)
        {
            return;
        }

        action.Commit();
        if (!Actions.Contains(action))
        {
            Actions.Add(action);
        }

        SendProjectModifiedMessages();
        Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Upgrade));
    }

    [RelayCommand]
    private async Task Delete(BaseUpgradeActionViewModel action)
    {
        if (await _dialogManager.ShowDeleteConfirmation() == ContentDialogResult.Primary)
        {
            Actions.Remove(action);
            SendProjectModifiedMessages();
            if (ReferenceEquals(SelectedAction, action))
            {
                SelectedAction = null;
                Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Upgrade));
            }
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Upgrade));
    }

    [RelayCommand(CanExecute = nameof(CanExecuteOnNavigatingFrom))]
    private async Task NavigatingFrom(MainMenuPageItemId navigatingTo)
    {
        var result = await _dialogManager.ShowDialogAsync(
            "Unsaved changes",
            IsNewAction ? "Item has not been added yet. Would you like to continue editing?" : "Item has not been saved yet. Would you like to continue editing?",
            "Yes",
            "No");
        // "No" (or closing the dialog) drops the changes and goes on.
        if (result != ContentDialogResult.Primary)
        {
            DiscardSelectedAction();
            Messenger.Send(new RequestMainMenuNavigationMessage(navigatingTo));
        }
    }

    private bool CanExecuteOnNavigatingFrom() => SelectedAction is { HasUnsavedChanged: true };

    [RelayCommand]
    private void NavigatedFrom()
    {
        SelectedAction = null;
    }

    private void OpenNew(IUpgradeAction upgradeAction)
    {
        if (CreateViewModel(upgradeAction) is { } viewModel)
        {
            viewModel.HasUnsavedChanged = true;
            SelectedAction = viewModel;
            Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Upgrade_Action)).Response.Name = "Add " + viewModel.Description.ToLowerInvariant();
        }
    }

    /// <summary>
    /// A listed action is read again from its script object, so unsaved edits are dropped.
    /// </summary>
    private void DiscardSelectedAction()
    {
        if (SelectedAction is { } action && Actions.IndexOf(action) is var index and >= 0)
        {
            Actions[index] = CreateViewModel(action.PSADTUpgradeAction)!;
        }

        SelectedAction = null;
    }

    private BaseUpgradeActionViewModel? CreateViewModel(IUpgradeAction action) => action switch
    {
        IRemoveMsiUsingProductCodeScript productCode => new RemoveMsiUsingProductCodeViewModel(this, _dialogManager, productCode),
        IRemoveExeUsingCommandLineScript commandLine => new RemoveExeUsingCommandLineViewModel(this, _dialogManager, commandLine),
        SelraTix.AppDeployToolkit.V3.IRemoveMsiUsingProductNameScript productNameV3 => new RemoveMsiUsingProductNameViewModelV3(this, _dialogManager, productNameV3),
        SelraTix.AppDeployToolkit.V4.IRemoveMsiUsingProductNameScript productNameV4 => new RemoveMsiUsingProductNameViewModelV4(this, _dialogManager, productNameV4),
        _ => null,
    };
}
