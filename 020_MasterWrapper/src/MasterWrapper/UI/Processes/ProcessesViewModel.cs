/*
 * Keeps an editable list of processes to close before deployment and syncs it with the project's
 * session variables. DoRead rebuilds the list from AppProcessesToClose, DoWrite replaces that
 * setting with the list, and DoReset empties it. Constructor registrations append executables from
 * loaded or added installers and replace the list when a blueprint is applied. The Add, Edit and
 * Delete commands change the list through dialogs. Every addition except the Add command goes
 * through AppendProcessToClose, which skips names already listed.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.AppDeployToolkit;
using SelraTix.AppDeployToolkit.V41;
using SelraTix.Blueprints.Api.Models;
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using MasterWrapper.UI.Messages;
using Microsoft.UI.Xaml.Controls;
using IAdtSessionVariables = SelraTix.AppDeployToolkit.V41.IAdtSessionVariables;

namespace MasterWrapper.UI.Processes;

internal partial class ProcessesViewModel : AbstractAppDeployToolkitViewModel
{
    private readonly IDialogManager _dialogManager;
    private readonly ObservableCollection<Process> _processes;

    public ProcessesViewModel(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
        _processes = [];

        // Installer messages only append, so entries already listed, including user edits, are
        // kept.
        Messenger.Register<ProcessesViewModel, MainInstallerLoadedMessage>(this, (_, e) => AppendProcessesToClose(e.Executables));
        Messenger.Register<ProcessesViewModel, InstallerAddedToInstallationMessage>(this, (_, e) => AppendProcessesToClose(e.Executables));
        Messenger.Register<ProcessesViewModel, InstallerAddedToUninstallationMessage>(this, (_, e) => AppendProcessesToClose(e.Executables));
        Messenger.Register<ProcessesViewModel, ApplyBlueprintMessage>(this, (_, e) => ApplyBlueprintProcesses(e));
    }

    public ObservableCollection<Process> Processes => _processes;

    protected override void DoRead(AppDeployToolkitProject project, ProjectAction projectAction)
    {
        // The list is cleared before the session-variable check, so a project without
        // IAdtSessionVariables leaves it empty; reading sends no modified messages.
        Processes.Clear();
        if (project.DeployApplicationPs1File.SessionVariables is IAdtSessionVariables sessionVariables)
        {
            var processes = sessionVariables.AppProcessesToClose;
            if (processes.IsEmpty())
            {
                return;
            }

            foreach (var process in processes)
            {
                AppendProcessToClose(process.Name, process.Description, process.UseShortFormat);
            }
        }
    }

    protected override void DoWrite(AppDeployToolkitProject project)
    {
        // The whole setting is replaced, so an entry deleted from the list also disappears from
        // the project.
        if (project.DeployApplicationPs1File.SessionVariables is IAdtSessionVariables sessionVariables)
        {
            List<AppProcessToClose> processes = [];
            foreach (var process in Processes)
            {
                processes.Add(new AppProcessToClose
                              {
                                  Name = process.Name,
                                  Description = process.Description,
                                  UseShortFormat = process.UseShortFormat
                              });
            }

            sessionVariables.AppProcessesToClose = processes;
        }
    }

    protected override void DoReset()
    {
        Processes.Clear();
    }

    protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
    {
        return true;
    }

    [RelayCommand]
    private async Task Add()
    {
        // The new entry is added directly, without the case-insensitive duplicate check that the
        // append path applies.
        Process process = new(this);
        if (await _dialogManager.ShowDialogAsync(process) == ContentDialogResult.Primary)
        {
            Processes.Add(process);
            // A count of one after adding means the list was empty before this entry.
            if (Processes.Count == 1)
            {
                Messenger.Send(new FirstProcessAddedMessage());
            }

            SendProjectModifiedMessages();
        }
    }

    [RelayCommand]
    private async Task Edit(Process process)
    {
        // The dialog edits a copy so that cancelling leaves the listed entry untouched; name,
        // description and short format are copied back on confirmation.
        Process clone = new(process);
        if (await _dialogManager.ShowDialogAsync(clone) == ContentDialogResult.Primary)
        {
            // Only fields that differ are copied back, and the project is marked modified only if
            // at least one did.
            var hasChanged = false;
            if (process.Name != clone.Name)
            {
                process.Name = clone.Name;
                hasChanged = true;
            }

            if (process.Description != clone.Description)
            {
                process.Description = clone.Description;
                hasChanged = true;
            }

            if (process.UseShortFormat != clone.UseShortFormat)
            {
                process.UseShortFormat = clone.UseShortFormat;
                hasChanged = true;
            }

            if (hasChanged)
            {
                SendProjectModifiedMessages();
            }
        }
    }

    [RelayCommand]
    private void Delete(Process process)
    {
        Processes.Remove(process);
        SendProjectModifiedMessages();
    }

    private void ApplyBlueprintProcesses(ApplyBlueprintMessage message)
    {
        Processes.Clear();
        // Only the first blueprint is used; any missing link yields an empty sequence, so the list
        // still ends up cleared and the project is marked modified.
        var processes = message.BlueprintLookup?.Blueprint?.FirstOrDefault()?.PreActions?.Processes ?? [];
        foreach (var process in processes)
        {
            // A trailing ".exe" is stripped in any letter case, so "Setup.EXE" becomes "Setup";
            // other names, including null, pass through unchanged.
            var name = process.Name is not null && process.Name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ? process.Name[..^4] : process.Name;
            // The short format is used exactly when the blueprint gives no description.
            AppendProcessToClose(name, process.Description, process.Description.IsEmpty());
        }

        if (Processes.Count > 0)
        {
            Messenger.Send(new FirstProcessAddedMessage());
        }

        SendProjectModifiedMessages();
    }

    private void AppendProcessesToClose(IEnumerable<string> processes)
    {
        // An empty sequence returns early, so no modified message is sent.
        if (processes.IsEmpty())
        {
            return;
        }

        foreach (var process in processes)
        {
            // Installer executables come with no description, so they always use the short format.
            AppendProcessToClose(process, null, true);
        }

        SendProjectModifiedMessages();
    }

    private void AppendProcessToClose(string name, string? description, bool useShortFormat)
    {
        // Names are compared ignoring case, so "Notepad" is skipped when "notepad" is already
        // listed and the first entry's values are kept.
        if (Processes.Any(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)))
        {
            return;
        }

        Processes.Add(new Process(this) { Name = name, Description = description, UseShortFormat = useShortFormat });
    }
}
