using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.AppDeployToolkit;
using SelraTix.Licensing;
using SelraTix.WinUI.Commons.Dialogs;
using MasterWrapper.UI.Config;
using MasterWrapper.UI.DigitalSignature;
using MasterWrapper.UI.General;
using MasterWrapper.UI.Help;
using MasterWrapper.UI.MainActions;
using MasterWrapper.UI.Messages;
using MasterWrapper.UI.PostActions;
using MasterWrapper.UI.PreActions;
using MasterWrapper.UI.Processes;
using MasterWrapper.UI.ScriptEditor;
using MasterWrapper.UI.Settings;
using MasterWrapper.UI.Templates;
using MasterWrapper.UI.Upgrade;

namespace MasterWrapper.UI.MainMenu;

/// <summary>
/// The open project's menu. Opening a project shows its General page; the Processes and Upgrade
/// pages are listed only for projects whose script has those sections; Get Pro is listed without a
/// licence.
/// </summary>
internal partial class MainMenuPageViewModel : ObservableRecipient, IProjectActionProcessor
{
    private readonly LicenseManager _licenseManager;
    private readonly IDialogManager _dialogManager;

    [ObservableProperty]
    private MainMenuPageItem? _selectedItem;

    public MainMenuPageViewModel(LicenseManager licenseManager, IDialogManager dialogManager)
    {
        _licenseManager = licenseManager;
        _dialogManager = dialogManager;

        Items =
        [
            new(MainMenuPageItemId.General, "General", "\uE946", typeof(GeneralPage)),
            new(MainMenuPageItemId.MainActions, "Main actions", "\uE768", typeof(MainActionsPage)),
            new(MainMenuPageItemId.Processes, "Processes", "\uE9F5", typeof(ProcessesPage)),
            new(MainMenuPageItemId.PreActions, "Pre-actions", "\uE8A5", typeof(PreActionsPage)),
            new(MainMenuPageItemId.PostActions, "Post-actions", "\uE8A6", typeof(PostActionsPage)),
            new(MainMenuPageItemId.Upgrade, "Upgrade", "\uE898", typeof(UpgradePage)),
            new(MainMenuPageItemId.Upgrade_Action, "Upgrade action", "\uE898", typeof(UpgradeActionPage), false),
            new(MainMenuPageItemId.Editor, "Script editor", "\uE943", typeof(ScriptEditorPage)),
            new(MainMenuPageItemId.Configuration, "Configuration", "\uE713", typeof(ConfigPage)),
            new(MainMenuPageItemId.DigitalSignature, "Digital signature", "\uEB95", typeof(DigitalSignaturePage)),
            new(MainMenuPageItemId.Separator, string.Empty, string.Empty, null),
            new(MainMenuPageItemId.Templates, "Templates", "\uE8A5", typeof(TemplatesPage)),
            new(MainMenuPageItemId.Template, "Template", "\uE8A5", typeof(TemplatePage), false),
            new(MainMenuPageItemId.Settings, "Settings", "\uE115", typeof(SettingsPage)),
            new(MainMenuPageItemId.GetPro, "Get Pro", "\uE734", null, licenseManager.GetLicense() == null),
        ];

        Messenger.Register<MainMenuPageViewModel, RequestMainMenuNavigationMessage>(this, (r, m) => m.Reply(r.Navigate(m.PageId)));
        Messenger.Register<MainMenuPageViewModel, LicenseActivatedMessage>(this, (r, _) => r.Find(MainMenuPageItemId.GetPro).IsVisible = r._licenseManager.GetLicense() == null);
    }

    public ObservableCollection<MainMenuPageItem> Items { get; }

    public void Process(ProjectActionProcessorArgs args)
    {
        if (args.Action == ProjectAction.Open)
        {
            var script = args.Project.DeployApplicationPs1File;
            Find(MainMenuPageItemId.Processes).IsVisible = script.SessionVariables is SelraTix.AppDeployToolkit.V41.IAdtSessionVariables;
            Find(MainMenuPageItemId.Upgrade).IsVisible = script.PreInstall is IPreInstallScript;
            Navigate(MainMenuPageItemId.General);
        }
    }

    public MainMenuPageItem Navigate(MainMenuPageItemId pageId)
    {
        var item = Find(pageId);
        SelectedItem = item;
        return item;
    }

    /// <summary>
    /// Page id of a page type, for pages that need to know where navigation goes.
    /// </summary>
    public MainMenuPageItemId PageTypeToPageId(System.Type? pageType)
    {
        return Items.FirstOrDefault(item => item.PageType is not null && item.PageType == pageType)?.Id ?? MainMenuPageItemId.General;
    }

    [RelayCommand]
    private async Task ShowGetPro()
    {
        await _dialogManager.ShowDialogAsync(new ProFeatureDialogViewModel());
    }

    private MainMenuPageItem Find(MainMenuPageItemId pageId) => Items.First(item => item.Id == pageId);
}
