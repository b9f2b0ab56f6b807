/*
 * Holds the editor's view of the current project in observable properties. Project actions fill or
 * clear the workspace folder, edited script, module and reference file lists and raw settings
 * text, while messenger notifications refresh the snippet JSON and the PSES flag. The file lists
 * depend on the project's toolkit major version, and settings and reference paths are built from
 * Workspace, so Workspace is set first.
 */
using System.CodeDom.Compiler;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.AppDeployToolkit;
using SelraTix.Commons;
using MasterWrapper.Snippets;
using MasterWrapper.UI.Settings;

namespace MasterWrapper.UI.ScriptExplorer;

internal partial class PowerShellEditorWorkspaceViewModel : ObservableRecipient, IProjectActionProcessor
{
    private readonly SnippetsManager _snippetsManager;
    private readonly IAppDeployToolkitProjectManager _appDeployToolkitProjectManager;

    /// <summary>
    /// Project folder; GetSettings and GetReferenceFiles build their paths from it, and Process
    /// compares it with a saved project's path to detect a move.
    /// </summary>
    [ObservableProperty] private string? _workspace;

    /// <summary>
    /// The project's deployment script, the file the editor opens in the workspace.
    /// </summary>
    [ObservableProperty] private string? _editedFile;

    /// <summary>
    /// Module and script paths chosen by toolkit version in GetAdditionalModules; null when no
    /// project is open.
    /// </summary>
    [ObservableProperty] private IEnumerable<string>? _additionalModules;

    [ObservableProperty] private List<string>? _referenceFiles;

    /// <summary>
    /// Snippet JSON from the snippets manager, reloaded when snippets or the user snippets file
    /// setting change.
    /// </summary>
    [ObservableProperty] private string? _snippets;

    /// <summary>
    /// Raw text of the workspace's .vscode/settings.json, or null when there is no workspace or no
    /// such file.
    /// </summary>
    [ObservableProperty] private string? _settings;

    [ObservableProperty] private bool _usePSES;

    public PowerShellEditorWorkspaceViewModel(IAppDeployToolkitProjectManager appDeployToolkitProjectManager,
        SnippetsManager snippetsManager, MwAppSettings settings)
    {
        _appDeployToolkitProjectManager = appDeployToolkitProjectManager;
        _snippetsManager = snippetsManager;
        UsePSES = settings.EnablePSES;
        Snippets = GetSnippets();
        Messenger.Register<PowerShellEditorWorkspaceViewModel, SnippetsUpdatedMessage>(this,
            (r, m) => { r.Receive(m); });
        Messenger.Register<PowerShellEditorWorkspaceViewModel, SettingsUpdatedMessage>(this, (r, m) => { r.Receive(m); });
    }

    /// <summary>
    /// Open always reloads every property; Saved and SaveFailed reload only when the path differs
    /// from Workspace by an ordinal, case-sensitive comparison, so C:\App and c:\app count as
    /// different. Close, and Saving of an upgrade project, clear everything, and any other action
    /// changes nothing.
    /// </summary>
    public void Process(ProjectActionProcessorArgs args)
    {
        if (args.Action == ProjectAction.Open)
        {
            // Assigned before GetSettings and GetReferenceFiles, which both read Workspace.
            Workspace = args.Project.Path;
            EditedFile = Path.Combine(args.Project.Path, args.Project.FilesAndFolders.ADTScriptRelativePath);
            AdditionalModules = GetAdditionalModules(args.Project);
            Settings = GetSettings();
            ReferenceFiles = GetReferenceFiles(args.Project);
        }
        else if (args.Action is ProjectAction.Saved or ProjectAction.SaveFailed)
        {
            if (!args.Project.Path.Equals(Workspace))
            {
                Workspace = args.Project.Path;
                EditedFile = Path.Combine(args.Project.Path, args.Project.FilesAndFolders.ADTScriptRelativePath);
                AdditionalModules = GetAdditionalModules(args.Project);
                Settings = GetSettings();
                ReferenceFiles = GetReferenceFiles(args.Project);
            }
        }
        else if (args.Action == ProjectAction.Close || (args.Action == ProjectAction.Saving && args.Project.IsUpgrade))
        {
            Workspace = null;
            EditedFile = null;
            AdditionalModules = null;
            Settings = null;
            ReferenceFiles = null;
        }
    }

    public int Order(ProjectActionProcessorArgs args)
    {
        return int.MaxValue;
    }

    /// <summary>
    /// Version 3 projects get the two toolkit scripts from the project. Every other version gets
    /// the toolkit manifest, taken from the default toolkit directory for an upgrade and from the
    /// project otherwise, plus the extensions manifest.
    /// </summary>
    private static List<string> GetAdditionalModules(AppDeployToolkitProject project)
    {
        List<string> result = [];
        if (project.MajorVersion == AdtVersion.V3)
        {
            result.Add(Path.Combine(project.Path, "AppDeployToolkit", "AppDeployToolkitMain.ps1"));
            result.Add(Path.Combine(project.Path, "AppDeployToolkit", "AppDeployToolkitExtensions.ps1"));
        }
        else
        {
            if (project.IsUpgrade)
            {
                result.Add(Path.Combine(project.FilesAndFolders.DefaultToolkitDirectory, "PSAppDeployToolkit",
                    "PSAppDeployToolkit.psd1"));
            }
            else
            {
                result.Add(Path.Combine(project.Path, "PSAppDeployToolkit", "PSAppDeployToolkit.psd1"));
            }

            result.Add(Path.Combine(project.Path, "PSAppDeployToolkit.Extensions",
                "PSAppDeployToolkit.Extensions.psd1"));
        }

        return result;
    }

    private string? GetSettings()
    {
        if (Workspace.IsEmpty())
        {
            return null;
        }

        var settingsPath = Path.Combine(Workspace, ".vscode", "settings.json");
        if (!File.Exists(settingsPath))
        {
            return null;
        }

        return File.ReadAllText(settingsPath);
    }

    private string? GetSnippets()
    {
        return _snippetsManager.ReadJson();
    }

    /// <summary>
    /// Only versions 3 and 4 produce entries, and any other version yields an empty list; Workspace
    /// must already be set.
    /// </summary>
    private List<string> GetReferenceFiles(AppDeployToolkitProject project)
    {
        List<string> result = [];

        if (project.MajorVersion == AdtVersion.V3)
        {
            result.Add(Path.Combine(Workspace!, "AppDeployToolkit", "AppDeployToolkitExtensions.ps1"));
            result.Add(Path.Combine(Workspace!, "AppDeployToolkit", "AppDeployToolkitHelp.ps1"));
            result.Add(Path.Combine(Workspace!, "AppDeployToolkit", "AppDeployToolkitMain.ps1"));
        }
        else if (project.MajorVersion == AdtVersion.V4)
        {
            result.Add(Path.Combine(Workspace!, "PSAppDeployToolkit", "PSAppDeployToolkit.psm1"));
            result.Add(Path.Combine(Workspace!, "PSAppDeployToolkit.Extensions",
                "PSAppDeployToolkit.Extensions.psm1"));
        }

        return result;
    }

    private void Receive(SnippetsUpdatedMessage message)
    {
        Snippets = GetSnippets();
    }

    private void Receive(SettingsUpdatedMessage message)
    {
        // The branches are exclusive: if one message updates both UserSnippetsFile and EnablePSES,
        // only the snippets are reloaded and UsePSES keeps its old value.
        if (message.IsUpdated("UserSnippetsFile"))
        {
            Snippets = GetSnippets();
        }
        else if (message.IsUpdated("EnablePSES"))
        {
            UsePSES = message.Settings.EnablePSES;
        }
    }

    /// <summary>
    /// The generated SaveProjectCommand saves only when the project manager has a current project.
    /// </summary>
    [RelayCommand]
    private async Task SaveProject()
    {
        if (_appDeployToolkitProjectManager.GetProject() != null)
        {
            await _appDeployToolkitProjectManager.Save();
        }
    }
}
