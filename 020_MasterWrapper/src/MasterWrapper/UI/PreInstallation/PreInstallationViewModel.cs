/*
 * Edits the pre-installation settings of a project's deploy script. DoOpen copies the welcome,
 * prompt and progress command options into bindable properties, DoSave writes them back, and
 * DoClose resets them. ReactOnPropertyChange keeps dependent options consistent as the user edits,
 * enabling or clearing fields and filling in defaults. Every change except the four UI-state flags
 * is broadcast as a GlobalPropertyChangedEvent. Executables announced by the installer messages
 * are merged into the comma-separated ProcessesToClose text, which also switches the welcome on.
 */
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using MasterWrapper.AppDeployToolkit;
using MasterWrapper.UI.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace MasterWrapper.UI.PreInstallation;

/// <summary>
/// PreInstallationViewModel
/// </summary>
public class PreInstallationViewModel : AbstractAppDeployToolkitEditableViewModel
{
    // These properties are not part of the app deploy explicitly. We trace them in order to act more usable
    private static readonly HashSet<string> SilentProperties = new() { "IsPreInstallFieldsEnabled", "IsCountdownTimeEnabled", "IsCustomMessageTextEnabled", "IsDeferTimesEnabled" };

    /// <summary>
    /// These are the backing fields for the bound properties. The last four are UI enable flags,
    /// and they are never written to the project.
    /// </summary>
    private bool _showInstallationWelcome;
    private string _processesToClose;
    private int _countdownTime;
    private bool _blockExection;
    private bool _allowDefer;
    private bool _allowDeferCloseApps;
    private int _defereTimes;
    private bool _minimizeWindows;
    private bool _showCustomMessage;
    private string _customMessageText;
    private bool _showInstallationProgress;
    private bool _isPreInstallFieldsEnabled;
    private bool _isCountdownTimeEnabled;
    private bool _isCustomMessageTextEnabled;
    private bool _isDeferTimesEnabled;

    public PreInstallationViewModel()
    {
        // Register to MainMsiLoadedEvent
        WeakReferenceMessenger.Default.Register<MainMsiLoadedEvent>(this, (r, e) =>
        {
            // Each of the three messages carries executables that AppendProcessesToClose merges.
            // The messenger holds this instance weakly, so registering does not keep it alive.
            AppendProcessesToClose(e.Executables);
        });
        WeakReferenceMessenger.Default.Register<InstallerAddedToInstallationEvent>(this, (r, e) =>
        {
            AppendProcessesToClose(e.Executables);
        });
        WeakReferenceMessenger.Default.Register<InstallerAddedToUninstallationEvent>(this, (r, e) =>
        {
            AppendProcessesToClose(e.Executables);
        });
        // The dependency handler is attached first, and the three raises below run it once on the
        // default values. This puts the enable flags in step: the welcome is off, so its fields
        // are disabled, and there are no processes, so the countdown stays at 0.
        PropertyChanged += ReactOnPropertyChange;
        OnPropertyChanged("ShowInstallationWelcome");
        OnPropertyChanged("ShowCustomMessage");
        OnPropertyChanged("ProcessesToClose");

        // This handler is added after those initial raises, so the constructor's own changes send
        // no global events. After that, the dependency handler runs before this one on each
        // change, and the changes it makes are broadcast as well.
        PropertyChanged += (o, e) => RaiseGlobalPropertyChangedEvent(e);
    }

    #region Properties

    public bool ShowInstallationWelcome
    {
        get { return _showInstallationWelcome; }
        set { SetProperty(ref _showInstallationWelcome, value); }
    }

    public string ProcessesToClose
    {
        get { return _processesToClose; }
        set { SetProperty(ref _processesToClose, value); }
    }

    public int CountdownTime
    {
        get { return _countdownTime; }
        set { SetProperty(ref _countdownTime, value); }
    }

    public bool BlockExection
    {
        get { return _blockExection; }
        set { SetProperty(ref _blockExection, value); }
    }

    public bool AllowDefer
    {
        get { return _allowDefer; }
        set { SetProperty(ref _allowDefer, value); }
    }

    public bool AllowDeferCloseApps
    {
        get { return _allowDeferCloseApps; }
        set { SetProperty(ref _allowDeferCloseApps, value); }
    }

    public int DefereTimes
    {
        get { return _defereTimes; }
        set { SetProperty(ref _defereTimes, value); }
    }

    public bool MinimizeWindows
    {
        get { return _minimizeWindows; }
        set { SetProperty(ref _minimizeWindows, value); }
    }

    public bool ShowCustomMessage
    {
        get { return _showCustomMessage; }
        set { SetProperty(ref _showCustomMessage, value); }
    }

    public string CustomMessageText
    {
        get { return _customMessageText; }
        set { SetProperty(ref _customMessageText, value); }
    }

    public bool ShowInstallationProgress
    {
        get { return _showInstallationProgress; }
        set { SetProperty(ref _showInstallationProgress, value); }
    }

    public bool IsPreInstallFieldsEnabled
    {
        get { return _isPreInstallFieldsEnabled; }
        set { SetProperty(ref _isPreInstallFieldsEnabled, value); }
    }

    public bool IsCountdownTimeEnabled
    {
        get { return _isCountdownTimeEnabled; }
        set { SetProperty(ref _isCountdownTimeEnabled, value); }
    }

    public bool IsCustomMessageTextEnabled
    {
        get { return _isCustomMessageTextEnabled; }
        set { SetProperty(ref _isCustomMessageTextEnabled, value); }
    }

    public bool IsDeferTimesEnabled
    {
        get { return _isDeferTimesEnabled; }
        set { SetProperty(ref _isDeferTimesEnabled, value); }
    }

    #endregion Properties

    #region AbstractAppDeployToolkitEditableViewModel Methods

    protected override void DoOpen(AppDeployToolkitProject project)
    {
        ShowInstallationWelcome = project.DeployApplicationPs1File.PreInstall.ShowInstallWelcomeCommand.ShowInstallationWelcome;
        if (project.DeployApplicationPs1File.PreInstall.ShowInstallWelcomeCommand.ProcessesToClose.IsNotEmpty())
        {
            // The list is shown as one comma-joined string, so [a.exe, b.exe] becomes
            // "a.exe,b.exe". An empty list becomes null.
            ProcessesToClose = string.Join(",", project.DeployApplicationPs1File.PreInstall.ShowInstallWelcomeCommand.ProcessesToClose);
        }
        else
        {
            ProcessesToClose = null;
        }
        // Each assignment here runs ReactOnPropertyChange. Setting ProcessesToClose above already
        // set CountdownTime to 3600 or 0, so this line must come after it for the project's value
        // to win.
        CountdownTime = project.DeployApplicationPs1File.PreInstall.ShowInstallWelcomeCommand.CountdownTime;
        BlockExection = project.DeployApplicationPs1File.PreInstall.ShowInstallWelcomeCommand.BlockExection;
        AllowDefer = project.DeployApplicationPs1File.PreInstall.ShowInstallWelcomeCommand.AllowDefer;
        // If this assignment turns AllowDeferCloseApps on while AllowDefer is on, the exclusion
        // rule clears AllowDefer. Either defer flag also resets DefereTimes to 3, so DefereTimes
        // is assigned after both.
        AllowDeferCloseApps = project.DeployApplicationPs1File.PreInstall.ShowInstallWelcomeCommand.AllowDeferCloseApps;
        DefereTimes = project.DeployApplicationPs1File.PreInstall.ShowInstallWelcomeCommand.DefereTimes;
        MinimizeWindows = project.DeployApplicationPs1File.PreInstall.ShowInstallWelcomeCommand.MinimizeWindows;
        ShowCustomMessage = project.DeployApplicationPs1File.PreInstall.ShowInstallPromptCommand.ShowCustomMessage;
        CustomMessageText = project.DeployApplicationPs1File.PreInstall.ShowInstallPromptCommand.CustomMessageText;
        ShowInstallationProgress = project.DeployApplicationPs1File.PreInstall.ShowInstallProgressCommand.ShowInstallationProgress;
    }

    protected override void DoSave(AppDeployToolkitProject project)
    {
        project.DeployApplicationPs1File.PreInstall.ShowInstallWelcomeCommand.ShowInstallationWelcome = ShowInstallationWelcome;
        if (ProcessesToClose.IsNotEmpty())
        {
            // The text is split on commas, empty entries are dropped, and nothing is trimmed. So
            // "a.exe,,b.exe" gives [a.exe, b.exe], while "a.exe, b.exe" keeps " b.exe" with its
            // leading space. Empty text stores null.
            project.DeployApplicationPs1File.PreInstall.ShowInstallWelcomeCommand.ProcessesToClose = ProcessesToClose.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
        else
        {
            project.DeployApplicationPs1File.PreInstall.ShowInstallWelcomeCommand.ProcessesToClose = null;
        }
        project.DeployApplicationPs1File.PreInstall.ShowInstallWelcomeCommand.CountdownTime = CountdownTime;
        project.DeployApplicationPs1File.PreInstall.ShowInstallWelcomeCommand.BlockExection = BlockExection;
        project.DeployApplicationPs1File.PreInstall.ShowInstallWelcomeCommand.AllowDefer = AllowDefer;
        project.DeployApplicationPs1File.PreInstall.ShowInstallWelcomeCommand.AllowDeferCloseApps = AllowDeferCloseApps;
        project.DeployApplicationPs1File.PreInstall.ShowInstallWelcomeCommand.DefereTimes = DefereTimes;
        project.DeployApplicationPs1File.PreInstall.ShowInstallWelcomeCommand.MinimizeWindows = MinimizeWindows;
        project.DeployApplicationPs1File.PreInstall.ShowInstallPromptCommand.ShowCustomMessage = ShowCustomMessage;
        project.DeployApplicationPs1File.PreInstall.ShowInstallPromptCommand.CustomMessageText = CustomMessageText;
        project.DeployApplicationPs1File.PreInstall.ShowInstallProgressCommand.ShowInstallationProgress = ShowInstallationProgress;
    }

    protected override void DoClose()
    {
        // When ShowInstallationWelcome was true, clearing it also runs the dependency handler,
        // which clears the fields below. The enable flags are still reset explicitly at the end.
        ShowInstallationWelcome = false;
        ProcessesToClose = null;
        CountdownTime = 0;
        BlockExection = false;
        AllowDefer = false;
        AllowDeferCloseApps = false;
        DefereTimes = 0;
        MinimizeWindows = false;
        ShowCustomMessage = false;
        CustomMessageText = null;
        ShowInstallationProgress = false;

        IsPreInstallFieldsEnabled = false;
        IsCountdownTimeEnabled = false;
        IsCustomMessageTextEnabled = false;
        IsDeferTimesEnabled = false;
    }

    protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
    {
        // The page is editable only when the script's pre-install section matched. Otherwise Open
        // leaves the fields untouched and Refresh clears them.
        return project.DeployApplicationPs1File.PreInstall.IsMatch;
    }

    #endregion AbstractAppDeployToolkitEditableViewModel Methods

    #region Helpers

    private void ReactOnPropertyChange(object sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName == "ShowInstallationWelcome")
        {
            // Turning the welcome off clears every option under it and disables the countdown and
            // defer-count fields. Turning it on only enables the fields.
            IsPreInstallFieldsEnabled = ShowInstallationWelcome;
            if (!IsPreInstallFieldsEnabled)
            {
                ProcessesToClose = null;
                CountdownTime = 0;
                BlockExection = false;
                AllowDefer = false;
                AllowDeferCloseApps = false;
                DefereTimes = 0;
                MinimizeWindows = false;
                IsCountdownTimeEnabled = false;
                IsDeferTimesEnabled = false;
            }
        }
        else if (args.PropertyName == "ShowCustomMessage")
        {
            IsCustomMessageTextEnabled = ShowCustomMessage;
            if (!IsCustomMessageTextEnabled)
            {
                CustomMessageText = null;
            }
        }
        else if (args.PropertyName == "AllowDefer" || args.PropertyName == "AllowDeferCloseApps")
        {
            // Any change to either defer flag, while one of them is on, resets DefereTimes to 3
            // and replaces any value the user typed.
            if (AllowDefer || AllowDeferCloseApps)
            {
                IsDeferTimesEnabled = true;
                DefereTimes = 3;
                // The two defer options exclude each other: the one just switched on clears the
                // other. For example, with AllowDefer on, checking AllowDeferCloseApps clears
                // AllowDefer. That change re-enters this branch, and because AllowDeferCloseApps
                // is still on, the count is set to 3 again.
                if (AllowDefer && AllowDeferCloseApps && args.PropertyName == "AllowDeferCloseApps")
                {
                    AllowDefer = false;
                }
                else if (AllowDefer && AllowDeferCloseApps && args.PropertyName == "AllowDefer")
                {
                    AllowDeferCloseApps = false;
                }
            }
            else
            {
                IsDeferTimesEnabled = false;
                DefereTimes = 0;
            }
        }
        else if (args.PropertyName == "ProcessesToClose")
        {
            // Every edit of the text, even typing one more character, resets the countdown to 3600
            // while the text is non-empty. Empty text sets it to 0 and disables the field.
            IsCountdownTimeEnabled = ProcessesToClose.IsNotEmpty();
            if (IsCountdownTimeEnabled)
            {
                CountdownTime = 3600;
            }
            else
            {
                CountdownTime = 0;
            }
        }
    }

    private void RaiseGlobalPropertyChangedEvent(PropertyChangedEventArgs args)
    {
        // IsEditable is not in the silent set, so changes to it are broadcast too.
        if (!SilentProperties.Contains(args.PropertyName))
        {
            WeakReferenceMessenger.Default.Send(new GlobalPropertyChangedEvent());
        }
    }

    private void AppendProcessesToClose(IEnumerable<string> processes)
    {
        if (processes.IsNotEmpty())
        {
            foreach (var process in processes)
            {
                // Exact, case-sensitive matching against the current entries skips duplicates:
                // "a.exe,b.exe" plus [b.exe, c.exe] gives "a.exe,b.exe,c.exe". Each append also
                // resets the countdown to 3600 through the dependency handler.
                if (ProcessesToClose.IsEmpty())
                {
                    ProcessesToClose = process;
                }
                else if (!ProcessesToClose.Split(',').Contains(process))
                {
                    ProcessesToClose = ProcessesToClose + "," + process;
                }
            }
            // The welcome is switched on whenever at least one executable arrived, even if every
            // one was already listed.
            ShowInstallationWelcome = true;
        }
    }

    #endregion Helpers
}
