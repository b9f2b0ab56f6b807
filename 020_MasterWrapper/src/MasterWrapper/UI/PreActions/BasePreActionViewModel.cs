using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.AppDeployToolkit;
using SelraTix.Commons;
using MasterWrapper.UI.Messages;

namespace MasterWrapper.UI.PreActions;

/// <summary>
/// A pre-action section (before install, uninstall or repair): the welcome dialog with the processes
/// to close, countdown and deferral, a custom message and the progress dialog. The constructor's
/// selector picks the section of the script. The processes to close are kept the same in the three
/// sections (SyncProcessesToCloseMessage), and installers added to the project add their
/// executables to them (toolkit v3, where the list is part of the command).
/// </summary>
internal abstract partial class BasePreActionViewModel : AbstractAppDeployToolkitViewModel
{
    private const int DefaultCountdownTime = 3600;
    private const int DefaultDeferTimes = 3;

    private readonly Func<AppDeployToolkitProject, IPreInstallPhaseFragment?> _fragmentSelector;
    private bool _isSyncing;

    [ObservableProperty]
    private bool _showInstallationWelcome;

    [ObservableProperty]
    private string? _processesToClose;

    [ObservableProperty]
    private int _countdownTime;

    [ObservableProperty]
    private bool _isForceCountdownTime;

    [ObservableProperty]
    private AllowDefer _allowDefer;

    [ObservableProperty]
    private int _deferTimes;

    [ObservableProperty]
    private bool _minimizeWindows;

    [ObservableProperty]
    private bool _blockExecution;

    [ObservableProperty]
    private bool _showCustomMessage;

    [ObservableProperty]
    private string? _customMessageText;

    [ObservableProperty]
    private bool _showInstallationProgress;

    protected BasePreActionViewModel(Func<AppDeployToolkitProject, IPreInstallPhaseFragment?> fragmentSelector)
    {
        _fragmentSelector = fragmentSelector;

        Messenger.Register<BasePreActionViewModel, MainInstallerLoadedMessage>(this, (r, m) => r.AppendProcessesToClose(m.Executables));
        Messenger.Register<BasePreActionViewModel, InstallerAddedToInstallationMessage>(this, (r, m) => r.AppendProcessesToClose(m.Executables));
        Messenger.Register<BasePreActionViewModel, InstallerAddedToUninstallationMessage>(this, (r, m) => r.AppendProcessesToClose(m.Executables));
        Messenger.Register<BasePreActionViewModel, SyncProcessesToCloseMessage>(this, (r, m) => r.Receive(m));
    }

    public static IReadOnlyList<AllowDefer> AllowDeferValues { get; } = Enum.GetValues<AllowDefer>();

    protected override void DoRead(AppDeployToolkitProject project, ProjectAction projectAction)
    {
        var fragment = _fragmentSelector(project)!;
        var welcome = fragment.ShowInstallWelcomeCommand;
        ShowInstallationWelcome = welcome.ShowInstallationWelcome;
        ProcessesToClose = welcome.ProcessesToClose;
        CountdownTime = welcome.CountdownTime;
        IsForceCountdownTime = welcome.IsForceCountdownTime;
        AllowDefer = welcome.AllowDeferCloseApps ? AllowDefer.AllowOnlyIfHaveRunningApps : welcome.AllowDefer ? AllowDefer.Allow : AllowDefer.DontAllow;
        DeferTimes = welcome.DeferTimes;
        MinimizeWindows = welcome.MinimizeWindows;
        BlockExecution = welcome.BlockExecution;
        ShowCustomMessage = fragment.ShowInstallPromptCommand.ShowCustomMessage;
        CustomMessageText = fragment.ShowInstallPromptCommand.CustomMessageText;
        ShowInstallationProgress = fragment.ShowInstallProgressCommand.ShowInstallationProgress;
    }

    protected override void DoWrite(AppDeployToolkitProject project)
    {
        var fragment = _fragmentSelector(project)!;
        var welcome = fragment.ShowInstallWelcomeCommand;
        welcome.ShowInstallationWelcome = ShowInstallationWelcome;
        welcome.ProcessesToClose = ProcessesToClose;
        welcome.CountdownTime = CountdownTime;
        welcome.IsForceCountdownTime = IsForceCountdownTime;
        welcome.AllowDefer = AllowDefer == AllowDefer.Allow;
        welcome.AllowDeferCloseApps = AllowDefer == AllowDefer.AllowOnlyIfHaveRunningApps;
        welcome.DeferTimes = DeferTimes;
        welcome.MinimizeWindows = MinimizeWindows;
        welcome.BlockExecution = BlockExecution;
        fragment.ShowInstallPromptCommand.ShowCustomMessage = ShowCustomMessage;
        fragment.ShowInstallPromptCommand.CustomMessageText = CustomMessageText;
        fragment.ShowInstallProgressCommand.ShowInstallationProgress = ShowInstallationProgress;
    }

    protected override void DoReset()
    {
        ShowInstallationWelcome = false;
        ProcessesToClose = null;
        CountdownTime = 0;
        IsForceCountdownTime = false;
        AllowDefer = AllowDefer.DontAllow;
        DeferTimes = 0;
        MinimizeWindows = false;
        BlockExecution = false;
        ShowCustomMessage = false;
        CustomMessageText = null;
        ShowInstallationProgress = false;
    }

    /// <summary>
    /// Editable only when the section of the script has the shape the toolkit template gives it.
    /// </summary>
    protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
    {
        return _fragmentSelector(project)?.IsMatch == true;
    }

    /// <summary>
    /// Turning the welcome dialog off clears what belongs to it, so no hidden values are saved.
    /// </summary>
    partial void OnShowInstallationWelcomeChanged(bool value)
    {
        if (!value && !IsUpdating)
        {
            ProcessesToClose = null;
            CountdownTime = 0;
            IsForceCountdownTime = false;
            AllowDefer = AllowDefer.DontAllow;
            MinimizeWindows = false;
            BlockExecution = false;
        }
    }

    /// <summary>
    /// A first process to close starts the countdown at an hour; an emptied list stops it. The list
    /// is passed on to the other pre-action sections.
    /// </summary>
    partial void OnProcessesToCloseChanged(string? oldValue, string? newValue)
    {
        if (IsUpdating)
        {
            return;
        }

        if (newValue.IsEmpty())
        {
            CountdownTime = 0;
        }
        else if (oldValue.IsEmpty())
        {
            CountdownTime = DefaultCountdownTime;
        }

        if (!_isSyncing)
        {
            Messenger.Send(new SyncProcessesToCloseMessage(newValue ?? string.Empty));
        }
    }

    partial void OnAllowDeferChanged(AllowDefer value)
    {
        if (!IsUpdating)
        {
            DeferTimes = value == AllowDefer.DontAllow ? 0 : DefaultDeferTimes;
        }
    }

    partial void OnShowCustomMessageChanged(bool value)
    {
        if (!value && !IsUpdating)
        {
            CustomMessageText = null;
        }
    }

    /// <summary>
    /// Adds each executable not yet listed (exact match) to the comma-separated list; the list is the
    /// command's own only in toolkit v3, v4.1 lists them on the Processes page.
    /// </summary>
    private void AppendProcessesToClose(IEnumerable<string> executables)
    {
        if (!IsEditable || IsV4Project || executables.IsEmpty())
        {
            return;
        }

        var processes = ProcessesToClose.IsEmpty() ? new List<string>() : ProcessesToClose!.Split(',').ToList();
        foreach (var executable in executables.Where(executable => !processes.Contains(executable)))
        {
            processes.Add(executable);
        }

        _isSyncing = true;
        try
        {
            ProcessesToClose = string.Join(",", processes);
            ShowInstallationWelcome = true;
        }
        finally
        {
            _isSyncing = false;
        }
    }

    private void Receive(SyncProcessesToCloseMessage message)
    {
        if (!IsEditable || string.Equals(ProcessesToClose ?? string.Empty, message.ProcessesToClose))
        {
            return;
        }

        _isSyncing = true;
        try
        {
            ProcessesToClose = message.ProcessesToClose;
            if (ProcessesToClose.IsNotEmpty())
            {
                ShowInstallationWelcome = true;
            }
        }
        finally
        {
            _isSyncing = false;
        }
    }
}
