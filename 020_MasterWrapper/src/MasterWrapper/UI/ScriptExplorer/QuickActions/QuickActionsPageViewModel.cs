using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using MasterWrapper.UI.Navigation;
using Microsoft.Extensions.DependencyInjection;

namespace MasterWrapper.UI.ScriptExplorer.QuickActions;

/// <summary>
/// The quick actions of the Script Explorer: forms that write PowerShell for common tasks. Opening
/// one shows its page; going back clears it. The firewall action follows the open project's
/// workspace.
/// </summary>
internal partial class QuickActionsPageViewModel : ObservableObject, ISearchableScriptExplorerViewModel
{
    private readonly INavigationService _navigationService;
    private readonly PowerShellEditorWorkspaceViewModel _workspace;
    private readonly FirewallRuleQuickActionViewModel _firewallRuleQuickAction;

    [ObservableProperty]
    private IQuickActionViewModel? _openedQuickAction;

    public QuickActionsPageViewModel(
        [FromKeyedServices("QuickActionsNavigationService")] INavigationService navigationService,
        [FromKeyedServices("ScriptExplorerDialogManager")] IDialogManager dialogManager,
        PowerShellEditorWorkspaceViewModel workspace)
    {
        _navigationService = navigationService;
        _workspace = workspace;
        _firewallRuleQuickAction = new FirewallRuleQuickActionViewModel(dialogManager, workspace.Workspace ?? string.Empty, workspace.UsePSES);
        QuickActions = [new SetADTRegistryKeyQuickActionViewModel(), _firewallRuleQuickAction];
        workspace.PropertyChanged += Workspace_PropertyChanged;
    }

    public ObservableCollection<IQuickActionViewModel> QuickActions { get; }

    public void Search(string text)
    {
        foreach (var quickAction in QuickActions)
        {
            quickAction.IsVisible = text.IsEmpty()
                || quickAction.Header.Contains(text, System.StringComparison.OrdinalIgnoreCase)
                || quickAction.Description.Contains(text, System.StringComparison.OrdinalIgnoreCase);
        }
    }

    [RelayCommand]
    private void Open(IQuickActionViewModel quickAction)
    {
        OpenedQuickAction = quickAction;
        _navigationService.Navigate(quickAction);
    }

    [RelayCommand]
    private void Back()
    {
        OpenedQuickAction?.Cleanup();
        OpenedQuickAction = null;
        _navigationService.Navigate(this);
    }

    private void Workspace_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(PowerShellEditorWorkspaceViewModel.Workspace))
        {
            _firewallRuleQuickAction.Workspace = _workspace.Workspace ?? string.Empty;
        }
        else if (e.PropertyName == nameof(PowerShellEditorWorkspaceViewModel.UsePSES))
        {
            _firewallRuleQuickAction.UsePSES = _workspace.UsePSES;
        }
    }
}
