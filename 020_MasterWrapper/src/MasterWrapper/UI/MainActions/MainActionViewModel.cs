using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.AppDeployToolkit;
using SelraTix.Blueprints.Api.Models;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.WinUI.Commons.Dialogs;
using MasterWrapper.Services;
using MasterWrapper.UI.DragAndDrop;
using MasterWrapper.UI.Messages;
using MasterWrapper.UI.Progress;

namespace MasterWrapper.UI.MainActions;

/// <summary>
/// A main action section of the script (install, uninstall or repair). Picking or dropping an
/// installer appends the toolkit command its builder makes (opening the MSI database first for
/// .msi, .mst and .msp); applying a blueprint replaces the section with the blueprint's actions.
/// </summary>
internal abstract partial class MainActionViewModel : AbstractAppDeployToolkitViewModel, IAsyncDropTarget
{
    private static readonly string[] InstallerExtensions = [".msi", ".mst", ".msp", ".exe", ".msix", ".msixbundle", ".appx", ".appxbundle"];

    private readonly Func<AppDeployToolkitProject, IInstallPhaseFragment?> _fragmentSelector;
    private readonly MainAction_type _actionType;
    private readonly ExecuteInstallerCommandBuilderLocator _builderLocator;
    private readonly OpenDatabaseService _openDatabaseService;
    private readonly IDialogManager _dialogManager;

    [ObservableProperty]
    private string? _script;

    protected MainActionViewModel(
        Func<AppDeployToolkitProject, IInstallPhaseFragment?> fragmentSelector,
        MainAction_type actionType,
        ExecuteInstallerCommandBuilderLocator builderLocator,
        OpenDatabaseService openDatabaseService,
        IDialogManager dialogManager)
    {
        _fragmentSelector = fragmentSelector;
        _actionType = actionType;
        _builderLocator = builderLocator;
        _openDatabaseService = openDatabaseService;
        _dialogManager = dialogManager;

        Messenger.Register<MainActionViewModel, ApplyBlueprintMessage>(this, (r, m) => r.ApplyBlueprint(m));
    }

    private AdtVersion Version => IsV4Project ? AdtVersion.V4 : AdtVersion.V3;

    protected override void DoRead(AppDeployToolkitProject project, ProjectAction projectAction)
    {
        Script = _fragmentSelector(project)!.Script;
    }

    protected override void DoWrite(AppDeployToolkitProject project)
    {
        _fragmentSelector(project)!.Script = Script;
    }

    protected override void DoReset()
    {
        Script = null;
    }

    protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
    {
        return _fragmentSelector(project)?.IsMatch == true;
    }

    /// <summary>
    /// The command for the installer in the builder's form for this section.
    /// </summary>
    protected abstract string BuildCommand(IExecuteInstallerCommandBuilder builder, string filePath, AdtVersion version);

    protected abstract string BuildCommand(IExecuteInstallerCommandBuilder builder, MainAction action, AdtVersion version);

    /// <summary>
    /// Tells the other pages an installer was added, with the executables found in it; only the
    /// installation and uninstallation sections bring processes to close.
    /// </summary>
    protected virtual void SendInstallerAdded(string filePath, IReadOnlyCollection<string> executables, bool isFirst)
    {
    }

    public void DragOver(DragInfo dragInfo)
    {
        if (IsEditable && dragInfo.Data is IEnumerable<string> paths && paths.Any(IsInstaller))
        {
            dragInfo.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Copy;
        }
    }

    public async Task DropAsync(DragInfo dragInfo)
    {
        if (IsEditable && dragInfo.Data is IEnumerable<string> paths && paths.FirstOrDefault(IsInstaller) is { } path)
        {
            await AddInstaller(path);
        }
    }

    [RelayCommand]
    private async Task LoadInstaller()
    {
        var result = await _dialogManager.PickFile(InstallerExtensions);
        if (result is not null)
        {
            await AddInstaller(result.Path);
        }
    }

    private async Task AddInstaller(string filePath)
    {
        var builder = _builderLocator.FindBuilder(filePath);
        OpenDatabaseFiles? databaseFiles = null;
        if (builder.RequiresDatabase())
        {
            databaseFiles = await _openDatabaseService.CollectDatabaseFiles([filePath]);
            if (!databaseFiles.CollectionCompleted)
            {
                return;
            }
        }

        var version = Version;
        string? command = null;
        IReadOnlyCollection<string> executables = [];
        var progress = new ProgressDialogViewModel(callback =>
        {
            if (databaseFiles is null)
            {
                callback.SetMessage("Adding installer...");
                command = BuildCommand(builder, filePath, version);
                executables = SearchPackageExecutables(filePath);
                return;
            }

            callback.SetMessage("Opening database...");
            try
            {
                _openDatabaseService.OpenDatabase(databaseFiles, callback);
                callback.SetMessage("Adding installer...");
                command = BuildCommand(builder, filePath, version);
                executables = ExecutablesSearch.SearchDatabase(MsiDatabaseManager.GetDatabase());
            }
            finally
            {
                MsiDatabaseManager.CloseDatabase();
            }
        });
        await _dialogManager.ShowProgressDialogAsync(progress);

        // A builder without a command for this section (e.g. uninstalling a patch) adds nothing.
        if (command.IsEmpty())
        {
            return;
        }

        var isFirst = Script.IsEmpty();
        AppendScript(command!);
        SendInstallerAdded(filePath, executables, isFirst);
    }

    private void ApplyBlueprint(ApplyBlueprintMessage message)
    {
        var actions = message.BlueprintLookup?.Blueprint?.FirstOrDefault()?.MainActions;
        if (!IsEditable || actions is null)
        {
            return;
        }

        var commands = actions
            .Where(action => action.Type == _actionType)
            .OrderBy(action => action.Sequence ?? int.MaxValue)
            .Select(action => action.Kind switch
            {
                MainAction_kind.Script => action.Script,
                MainAction_kind.Msi => BuildCommand(_builderLocator.FindBuilder(".msi"), action, Version),
                _ => BuildCommand(_builderLocator.FindBuilder(".exe"), action, Version),
            })
            .Where(command => command.IsNotEmpty());
        Script = string.Join(Environment.NewLine, commands);
    }

    private void AppendScript(string command)
    {
        Script = Script.IsEmpty() ? command : Script + Environment.NewLine + command;
    }

    private static bool IsInstaller(string path) => InstallerExtensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase);

    private static IReadOnlyCollection<string> SearchPackageExecutables(string filePath)
    {
        return Path.GetExtension(filePath).ToLowerInvariant() switch
        {
            ".msix" or ".appx" => ExecutablesSearch.SearchAppx(filePath),
            ".msixbundle" or ".appxbundle" => ExecutablesSearch.SearchAppxBundle(filePath),
            _ => [],
        };
    }
}
