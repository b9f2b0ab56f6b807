using CommunityToolkit.Mvvm.DependencyInjection;
using MasterWrapper.UI.Blueprints;
using MasterWrapper.UI.Config;
using MasterWrapper.UI.DigitalSignature;
using MasterWrapper.UI.General;
using MasterWrapper.UI.MainActions;
using MasterWrapper.UI.MainMenu;
using MasterWrapper.UI.PostActions;
using MasterWrapper.UI.PreActions;
using MasterWrapper.UI.Processes;
using MasterWrapper.UI.PsadtDocs;
using MasterWrapper.UI.ScriptEditor;
using MasterWrapper.UI.ScriptExplorer;
using MasterWrapper.UI.ScriptExplorer.QuickActions;
using MasterWrapper.UI.Settings;
using MasterWrapper.UI.Startup;
using MasterWrapper.UI.Templates;
using MasterWrapper.UI.TitleBar;
using MasterWrapper.UI.Upgrade;

namespace MasterWrapper.UI;

/// <summary>
/// The view models the views bind to, each resolved from Ioc.Default on every access (all are
/// singletons). Also declared as an application resource, so XAML can reach it.
/// </summary>
public class ViewModelLocator
{
    internal static MainWindowViewModel MainWindow => Ioc.Default.GetService<MainWindowViewModel>()!;
    internal static TitleBarViewModel TitleBar => Ioc.Default.GetService<TitleBarViewModel>()!;
    internal static StartupPageViewModel StartupPage => Ioc.Default.GetService<StartupPageViewModel>()!;
    internal static MainMenuPageViewModel MainMenuPage => Ioc.Default.GetService<MainMenuPageViewModel>()!;
    internal static GeneralPageViewModel GeneralPage => Ioc.Default.GetService<GeneralPageViewModel>()!;
    internal static InstallViewModel Install => Ioc.Default.GetService<InstallViewModel>()!;
    internal static UninstallViewModel Uninstall => Ioc.Default.GetService<UninstallViewModel>()!;
    internal static RepairViewModel Repair => Ioc.Default.GetService<RepairViewModel>()!;
    internal static ProcessesViewModel Processes => Ioc.Default.GetService<ProcessesViewModel>()!;
    internal static PreInstallViewModel PreInstall => Ioc.Default.GetService<PreInstallViewModel>()!;
    internal static PreUninstallViewModel PreUninstall => Ioc.Default.GetService<PreUninstallViewModel>()!;
    internal static PreRepairViewModel PreRepair => Ioc.Default.GetService<PreRepairViewModel>()!;
    internal static PostInstallViewModel PostInstall => Ioc.Default.GetService<PostInstallViewModel>()!;
    internal static PostUninstallViewModel PostUninstall => Ioc.Default.GetService<PostUninstallViewModel>()!;
    internal static PostRepairViewModel PostRepair => Ioc.Default.GetService<PostRepairViewModel>()!;
    internal static UpgradeViewModel Upgrade => Ioc.Default.GetService<UpgradeViewModel>()!;
    internal static ConfigPageViewModel ConfigPage => Ioc.Default.GetService<ConfigPageViewModel>()!;
    internal static ScriptEditorViewModel ScriptEditor => Ioc.Default.GetService<ScriptEditorViewModel>()!;
    internal static PowerShellEditorWorkspaceViewModel PowerShellEditorWorkspace => Ioc.Default.GetService<PowerShellEditorWorkspaceViewModel>()!;
    internal static TemplatesViewModel Templates => Ioc.Default.GetService<TemplatesViewModel>()!;
    internal static DigitalSignaturePageViewModel DigitalSignature => Ioc.Default.GetService<DigitalSignaturePageViewModel>()!;
    internal static SettingsPageViewModel Settings => Ioc.Default.GetService<SettingsPageViewModel>()!;
    internal static AboutAppViewModel AboutApp => Ioc.Default.GetService<AboutAppViewModel>()!;
    internal static BlueprintsWindowViewModel BlueprintsWindow => Ioc.Default.GetService<BlueprintsWindowViewModel>()!;
    internal static PsadtDocsWindowViewModel PsadtDocs => Ioc.Default.GetService<PsadtDocsWindowViewModel>()!;
    internal static ScriptExplorerWindowViewModel ScriptExplorer => Ioc.Default.GetService<ScriptExplorerWindowViewModel>()!;
    internal static BuiltInSnippetsPageViewModel BuiltInSnippets => Ioc.Default.GetService<BuiltInSnippetsPageViewModel>()!;
    internal static UserSnippetsPageViewModel UserSnippets => Ioc.Default.GetService<UserSnippetsPageViewModel>()!;
    internal static QuickActionsPageViewModel QuickActions => Ioc.Default.GetService<QuickActionsPageViewModel>()!;
}
