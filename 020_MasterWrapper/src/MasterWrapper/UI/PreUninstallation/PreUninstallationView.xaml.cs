/*
 * Backs the pre-uninstallation editor, where a view model mirrors the pre-uninstall welcome,
 * prompt and progress settings of an AppDeployToolkit project. It copies them in on open, writes
 * them back on save and clears them on close. Messenger events about a loaded main MSI or added
 * installers merge their executables into the comma-separated processes-to-close list and switch
 * the welcome on. A property-change handler keeps dependent fields consistent by enabling or
 * clearing sub-fields and seeding defaults. Every other change, except the four enable flags, is
 * rebroadcast as a global property changed event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using MasterWrapper.AppDeployToolkit;
using MasterWrapper.UI.Events;

namespace MasterWrapper.UI.PreUninstallation;

/// <summary>
/// Provides an interface element where installer properties and actions are defined.
/// </summary>
public partial class PreUninstallationView : UserControl
{
    public PreUninstallationView()
    {
        InitializeComponent();
    }
}

/// <summary>
/// Holds the pre-uninstall settings as bindable properties, with DoOpen, DoSave, DoClose and
/// EvaluateIfEditable overriding the base class's project lifecycle hooks.
/// </summary>
public class PreUninstallationViewModel : AbstractAppDeployToolkitEditableViewModel
{
    private bool _showUninstallationWelcome;
    /// <summary>
    /// Comma-separated process names, for example "app,helper"; null when there are none.
    /// </summary>
    string _processesToClose;
    int _countdownTime;
    bool _blockExection;
    bool _allowDefer;
    bool _allowDeferCloseApps;
    int _defereTimes;
    bool _minimizeWindows;

    bool _showCustomMessage;
    string _customMessageText;

    bool _showUninstallationProgress;

    /// <summary>
    /// These enable flags are pure UI state, derived in ReactOnPropertyChange and listed in
    /// SilentProperties so they never trigger a global change.
    /// </summary>
    bool _isPreUninstallFieldsEnabled;
    bool _isCountdownTimeEnabled;
    bool _isCustomMessageTextEnabled;
    bool _isDeferTimesEnabled;

    /// <summary>
    /// Order matters: ReactOnPropertyChange is attached before the three initial notifications so
    /// the enable flags and defaults are computed from the starting values.
    /// </summary>
    public PreUninstallationViewModel()
    {
        // All three events feed executables into the same merge, and the weak messenger does not
        // keep this view model alive.
        WeakReferenceMessenger.Default.Register<MainMsiLoadedEvent>(this, (r, e) =>
        {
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

        // register property change events for reactions
        PropertyChanged += ReactOnPropertyChange;

        // execute the events initially to initialize binding states
        OnPropertyChanged(nameof(ShowUninstallationWelcome));
        OnPropertyChanged(nameof(ShowCustomMessage));
        OnPropertyChanged(nameof(ProcessesToClose));

        // Attached last so the initializing notifications above do not broadcast a global change.
        PropertyChanged += (o , e) =>
        {
            RaiseGlobalPropertyChangedEvent(e);
        };
    }

    /// <summary>
    /// These UI state properties do not raise the global property changed event.
    /// </summary>
    static readonly HashSet<string> SilentProperties = new HashSet<string>() {
        nameof(IsPreUninstallFieldsEnabled),
        nameof(IsCountdownTimeEnabled),
        nameof(IsCustomMessageTextEnabled),
        nameof(IsDeferTimesEnabled)};

    public bool ShowUninstallationWelcome { 
        get { return _showUninstallationWelcome; }
        set { SetProperty(ref _showUninstallationWelcome, value); }
    }

    public string ProcessesToClose
    {
        get{ return _processesToClose; }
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

    public bool ShowUninstallationProgress
    {
        get { return _showUninstallationProgress; }
        set { SetProperty(ref _showUninstallationProgress, value); }
    }

    public bool IsPreUninstallFieldsEnabled
    {
        get { return _isPreUninstallFieldsEnabled; }
        set { SetProperty(ref _isPreUninstallFieldsEnabled, value); }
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

    protected override void DoOpen(AppDeployToolkitProject project)
    {
        // Each assignment below fires ReactOnPropertyChange, so the order matters:
        // ProcessesToClose and the defer flags are set before CountdownTime and DefereTimes,
        // letting the saved values overwrite the defaults 3600 and 3 that the handler seeds.
        ShowUninstallationWelcome = project.DeployApplicationPs1File.PreUninstall.ShowInstallWelcomeCommand.ShowInstallationWelcome;
        // An empty or missing list becomes null rather than an empty string, which keeps the
        // countdown disabled.
        if(project.DeployApplicationPs1File.PreUninstall.ShowInstallWelcomeCommand.ProcessesToClose.IsNotEmpty())
        {
            ProcessesToClose = String.Join(",", project.DeployApplicationPs1File.PreUninstall.ShowInstallWelcomeCommand.ProcessesToClose);
        }
        else
        {
            ProcessesToClose = null;
        }
        CountdownTime = project.DeployApplicationPs1File.PreUninstall.ShowInstallWelcomeCommand.CountdownTime;
        BlockExection = project.DeployApplicationPs1File.PreUninstall.ShowInstallWelcomeCommand.BlockExection;
        AllowDefer = project.DeployApplicationPs1File.PreUninstall.ShowInstallWelcomeCommand.AllowDefer;
        AllowDeferCloseApps = project.DeployApplicationPs1File.PreUninstall.ShowInstallWelcomeCommand.AllowDeferCloseApps;
        DefereTimes = project.DeployApplicationPs1File.PreUninstall.ShowInstallWelcomeCommand.DefereTimes;
        MinimizeWindows = project.DeployApplicationPs1File.PreUninstall.ShowInstallWelcomeCommand.MinimizeWindows;


        ShowCustomMessage = project.DeployApplicationPs1File.PreUninstall.ShowInstallPromptCommand.ShowCustomMessage;
        CustomMessageText = project.DeployApplicationPs1File.PreUninstall.ShowInstallPromptCommand.CustomMessageText;

        ShowUninstallationProgress = project.DeployApplicationPs1File.PreUninstall.ShowInstallProgressCommand.ShowInstallationProgress;   
    }

    protected override void DoSave(AppDeployToolkitProject project)
    {
        project.DeployApplicationPs1File.PreUninstall.ShowInstallWelcomeCommand.ShowInstallationWelcome = ShowUninstallationWelcome;
        // Splitting drops empty entries but does not trim, so "a,,b" saves as [a, b] while "a, b"
        // saves as ["a", " b"].
        if (ProcessesToClose.IsNotEmpty())
        {
            project.DeployApplicationPs1File.PreUninstall.ShowInstallWelcomeCommand.ProcessesToClose 
                = ProcessesToClose.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
        else
        {
            project.DeployApplicationPs1File.PreUninstall.ShowInstallWelcomeCommand.ProcessesToClose = null;
        }
        project.DeployApplicationPs1File.PreUninstall.ShowInstallWelcomeCommand.CountdownTime = CountdownTime;
        project.DeployApplicationPs1File.PreUninstall.ShowInstallWelcomeCommand.BlockExection = BlockExection;
        project.DeployApplicationPs1File.PreUninstall.ShowInstallWelcomeCommand.AllowDefer = AllowDefer;
        project.DeployApplicationPs1File.PreUninstall.ShowInstallWelcomeCommand.AllowDeferCloseApps = AllowDeferCloseApps;
        project.DeployApplicationPs1File.PreUninstall.ShowInstallWelcomeCommand.DefereTimes = DefereTimes;
        project.DeployApplicationPs1File.PreUninstall.ShowInstallWelcomeCommand.MinimizeWindows = MinimizeWindows;

        project.DeployApplicationPs1File.PreUninstall.ShowInstallPromptCommand.ShowCustomMessage = ShowCustomMessage;
        project.DeployApplicationPs1File.PreUninstall.ShowInstallPromptCommand.CustomMessageText = CustomMessageText;
        project.DeployApplicationPs1File.PreUninstall.ShowInstallProgressCommand.ShowInstallationProgress = ShowUninstallationProgress;

    }

    protected override void DoClose()
    {
        // Setting the welcome to false also makes the handler clear the dependent fields; the
        // enable flags are reset explicitly afterwards.
        ShowUninstallationWelcome = false;
        ProcessesToClose = null;
        CountdownTime = 0;
        BlockExection = false;
        AllowDefer = false;
        AllowDeferCloseApps = false;
        DefereTimes = 0;
        MinimizeWindows = false;
        ShowCustomMessage = false;
        CustomMessageText = null;
        ShowUninstallationProgress = false;

        IsPreUninstallFieldsEnabled = false;
        IsCountdownTimeEnabled = false;
        IsCustomMessageTextEnabled = false;
        IsDeferTimesEnabled = false;

    }

    protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
    {
        // The page is editable only when the project's pre-uninstall section was matched.
        return project.DeployApplicationPs1File.PreUninstall.IsMatch;
    }

    /// <summary>
    /// Keeps dependent fields consistent after each change; its own assignments raise nested
    /// notifications that re-enter this method.
    /// </summary>
    void ReactOnPropertyChange(object sender, PropertyChangedEventArgs args)
    {
        if(args.PropertyName == nameof(ShowUninstallationWelcome) )
        {
            // Turning the welcome off resets every welcome sub-field to its default, so switching
            // it back on does not restore earlier values.
            IsPreUninstallFieldsEnabled = ShowUninstallationWelcome;

            if (!IsPreUninstallFieldsEnabled)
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
        else if (args.PropertyName == nameof(ShowCustomMessage))
        {
            // Hiding the custom message discards its text.
            IsCustomMessageTextEnabled = ShowCustomMessage;

            if (!IsCustomMessageTextEnabled)
            {
                CustomMessageText = null;
            }
        }
        else if (args.PropertyName == nameof(AllowDefer) || args.PropertyName == nameof(AllowDeferCloseApps))
        {
            // Enabling either defer option sets DefereTimes to 3, overwriting any value the user
            // typed.
            if(AllowDefer || AllowDeferCloseApps)
            {
                IsDeferTimesEnabled = true;
                DefereTimes = 3;

                // The two defer options are mutually exclusive, and the one just switched on wins.
                // Example: with AllowDefer on, turning AllowDeferCloseApps on clears AllowDefer;
                // that nested call sees only AllowDeferCloseApps true and seeds 3 again.
                if(AllowDefer && AllowDeferCloseApps && args.PropertyName == nameof(AllowDeferCloseApps))
                {
                    AllowDefer = false;
                }
                else if (AllowDefer && AllowDeferCloseApps && args.PropertyName == nameof(AllowDefer))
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
        else if (args.PropertyName == nameof(ProcessesToClose))
        {
            // Any change to the list, including an append, resets the countdown: 3600 while
            // processes exist, 0 otherwise.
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
        // Only property names outside SilentProperties cause a GlobalPropertyChangedEvent.
        if(!SilentProperties.Contains(args.PropertyName))
        {
            WeakReferenceMessenger.Default.Send(new GlobalPropertyChangedEvent());
        }
    }

    /// <summary>
    /// Merges incoming executables without duplicates and does nothing for an empty input.
    /// </summary>
    private void AppendProcessesToClose(IEnumerable<string> processes)
    {
        // if MSI is loaded too late and the user already has started editing this
        // might override or unexpectedly destroy existing information
        // at least if specific individual processes were specified

        if (processes.IsNotEmpty())
        {
            foreach (var process in processes)
            {
                // Existing entries are compared by exact string, so "a,b" merged with [b, c]
                // yields "a,b,c".
                if (ProcessesToClose.IsEmpty())
                {
                    ProcessesToClose = process;
                }
                else if (!ProcessesToClose.Split(',').Contains(process))
                {
                    // Each append raises a change, so the countdown is reset to 3600 after the
                    // merge.
                    ProcessesToClose = string.Concat(ProcessesToClose, ",", process);
                }
            }

            // Turning the welcome on enables the fields, and because the handler only clears on
            // false, the merged list is kept.
            ShowUninstallationWelcome = true;
        }
    }

}
