/*
 * Keeps the pre-repair dialog options in step with the project's PreRepair section: DoOpen copies
 * them in, DoSave writes them back, and DoClose resets them. Setters go through SetProperty, and
 * ReactOnPropertyChange reacts to their change notifications, so one assignment can set off
 * further assignments, such as clearing dependent fields or filling in default times. Installers
 * announced over the messenger add their executables to the comma-separated ProcessesToClose list.
 * Every change, apart from the four enable flags, is broadcast as a GlobalPropertyChangedEvent.
 */
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using MasterWrapper.UI.Events;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace MasterWrapper.UI.PreRepair
{
    public class PreRepairViewModel : AbstractAppDeployToolkitEditableViewModel
    {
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
        private bool _isAllFieldsEnabled;
        private bool _isCountdownTimeEnabled;
        private bool _isCustomMessageTextEnabled;
        private bool _isDeferTimesEnabled;

        public PreRepairViewModel()
        {
            // The three registrations share one handler, so executables from the main MSI, from
            // added install steps and from added uninstall steps all go into the same list.
            WeakReferenceMessenger.Default.Register<MainMsiLoadedEvent>(this, (r, e) => AppendProcessesToClose(e.Executables));
            WeakReferenceMessenger.Default.Register<InstallerAddedToInstallationEvent>(this, (r, e) => AppendProcessesToClose(e.Executables));
            WeakReferenceMessenger.Default.Register<InstallerAddedToUninstallationEvent>(this, (r, e) => AppendProcessesToClose(e.Executables));

            // ReactOnPropertyChange is subscribed before the broadcasting handler, so dependent
            // fields are updated as part of handling each change.
            PropertyChanged += ReactOnPropertyChange;

            // These calls run ReactOnPropertyChange once so the enable flags match the starting
            // values. They happen before the broadcasting handler is attached, so this first sync
            // sends no GlobalPropertyChangedEvent.
            OnPropertyChanged(nameof(ShowInstallationWelcome));
            OnPropertyChanged(nameof(ShowCustomMessage));
            OnPropertyChanged(nameof(ProcessesToClose));

            // Every notification, including those raised by ReactOnPropertyChange's own updates,
            // reaches RaiseGlobalPropertyChangedEvent, which filters out the enable flags.
            PropertyChanged += (o, e) =>
            {
                RaiseGlobalPropertyChangedEvent(e);
            };
        }

        public bool ShowInstallationWelcome
        {
            get => _showInstallationWelcome;
            set => SetProperty(ref _showInstallationWelcome, value, nameof(ShowInstallationWelcome));
        }

        public string ProcessesToClose
        {
            get => _processesToClose;
            set => SetProperty(ref _processesToClose, value, nameof(ProcessesToClose));
        }

        public int CountdownTime
        {
            get => _countdownTime;
            set => SetProperty(ref _countdownTime, value, nameof(CountdownTime));
        }

        public bool BlockExection
        {
            get => _blockExection;
            set => SetProperty(ref _blockExection, value, nameof(BlockExection));
        }

        public bool AllowDefer
        {
            get => _allowDefer;
            set => SetProperty(ref _allowDefer, value, nameof(AllowDefer));
        }

        public bool AllowDeferCloseApps
        {
            get => _allowDeferCloseApps;
            set => SetProperty(ref _allowDeferCloseApps, value, nameof(AllowDeferCloseApps));
        }

        public int DefereTimes
        {
            get => _defereTimes;
            set => SetProperty(ref _defereTimes, value, nameof(DefereTimes));
        }

        public bool MinimizeWindows
        {
            get => _minimizeWindows;
            set => SetProperty(ref _minimizeWindows, value, nameof(MinimizeWindows));
        }

        public bool ShowCustomMessage
        {
            get => _showCustomMessage;
            set => SetProperty(ref _showCustomMessage, value, nameof(ShowCustomMessage));
        }

        public string CustomMessageText
        {
            get => _customMessageText;
            set => SetProperty(ref _customMessageText, value, nameof(CustomMessageText));
        }

        public bool ShowInstallationProgress
        {
            get => _showInstallationProgress;
            set => SetProperty(ref _showInstallationProgress, value, nameof(ShowInstallationProgress));
        }

        /// <summary>
        /// Mirrors ShowInstallationWelcome and gates the welcome-related inputs.
        /// </summary>
        public bool IsAllFieldsEnabled
        {
            get => _isAllFieldsEnabled;
            set => SetProperty(ref _isAllFieldsEnabled, value, nameof(IsAllFieldsEnabled));
        }

        /// <summary>
        /// True only while ProcessesToClose is non-empty.
        /// </summary>
        public bool IsCountdownTimeEnabled
        {
            get => _isCountdownTimeEnabled;
            set => SetProperty(ref _isCountdownTimeEnabled, value, nameof(IsCountdownTimeEnabled));
        }

        public bool IsCustomMessageTextEnabled
        {
            get => _isCustomMessageTextEnabled;
            set => SetProperty(ref _isCustomMessageTextEnabled, value, nameof(IsCustomMessageTextEnabled));
        }

        /// <summary>
        /// True while either defer option is on.
        /// </summary>
        public bool IsDeferTimesEnabled
        {
            get => _isDeferTimesEnabled;
            set => SetProperty(ref _isDeferTimesEnabled, value, nameof(IsDeferTimesEnabled));
        }

        protected override void DoOpen(AppDeployToolkit.AppDeployToolkitProject project)
        {
            // ShowInstallationWelcome is loaded first because a false value clears the welcome
            // fields, and those fields are loaded after it.
            ShowInstallationWelcome = project.DeployApplicationPs1File.PreRepair.ShowInstallWelcomeCommand.ShowInstallationWelcome;
            if (project.DeployApplicationPs1File.PreRepair.ShowInstallWelcomeCommand.ProcessesToClose.IsNotEmpty())
            {
                // The stored list is flattened to one comma-joined string for editing, and DoSave
                // splits it again.
                ProcessesToClose = string.Join(",", project.DeployApplicationPs1File.PreRepair.ShowInstallWelcomeCommand.ProcessesToClose);
            }
            else
            {
                ProcessesToClose = null;
            }

            // CountdownTime must come after ProcessesToClose, because a ProcessesToClose change
            // resets it to 3600 or 0 and would otherwise overwrite the saved value.
            CountdownTime = project.DeployApplicationPs1File.PreRepair.ShowInstallWelcomeCommand.CountdownTime;
            BlockExection = project.DeployApplicationPs1File.PreRepair.ShowInstallWelcomeCommand.BlockExection;
            AllowDefer = project.DeployApplicationPs1File.PreRepair.ShowInstallWelcomeCommand.AllowDefer;
            AllowDeferCloseApps = project.DeployApplicationPs1File.PreRepair.ShowInstallWelcomeCommand.AllowDeferCloseApps;
            // DefereTimes comes after both defer flags, since setting either flag resets it to 3
            // or 0.
            DefereTimes = project.DeployApplicationPs1File.PreRepair.ShowInstallWelcomeCommand.DefereTimes;
            MinimizeWindows = project.DeployApplicationPs1File.PreRepair.ShowInstallWelcomeCommand.MinimizeWindows;
            ShowCustomMessage = project.DeployApplicationPs1File.PreRepair.ShowInstallPromptCommand.ShowCustomMessage;
            // The text follows ShowCustomMessage, because a false value clears it.
            CustomMessageText = project.DeployApplicationPs1File.PreRepair.ShowInstallPromptCommand.CustomMessageText;
            ShowInstallationProgress = project.DeployApplicationPs1File.PreRepair.ShowInstallProgressCommand.ShowInstallationProgress;
        }

        protected override void DoSave(AppDeployToolkit.AppDeployToolkitProject project)
        {
            project.DeployApplicationPs1File.PreRepair.ShowInstallWelcomeCommand.ShowInstallationWelcome = ShowInstallationWelcome;
            if (ProcessesToClose.IsNotEmpty())
            {
                // Empty entries are dropped but nothing is trimmed: "a.exe,,b.exe" gives [a.exe,
                // b.exe], while "a.exe, b.exe" gives [a.exe, " b.exe"].
                project.DeployApplicationPs1File.PreRepair.ShowInstallWelcomeCommand.ProcessesToClose = ProcessesToClose.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
            }
            else
            {
                project.DeployApplicationPs1File.PreRepair.ShowInstallWelcomeCommand.ProcessesToClose = null;
            }

            project.DeployApplicationPs1File.PreRepair.ShowInstallWelcomeCommand.CountdownTime = CountdownTime;
            project.DeployApplicationPs1File.PreRepair.ShowInstallWelcomeCommand.BlockExection = BlockExection;
            project.DeployApplicationPs1File.PreRepair.ShowInstallWelcomeCommand.AllowDefer = AllowDefer;
            project.DeployApplicationPs1File.PreRepair.ShowInstallWelcomeCommand.AllowDeferCloseApps = AllowDeferCloseApps;
            project.DeployApplicationPs1File.PreRepair.ShowInstallWelcomeCommand.DefereTimes = DefereTimes;
            project.DeployApplicationPs1File.PreRepair.ShowInstallWelcomeCommand.MinimizeWindows = MinimizeWindows;

            project.DeployApplicationPs1File.PreRepair.ShowInstallPromptCommand.ShowCustomMessage = ShowCustomMessage;
            project.DeployApplicationPs1File.PreRepair.ShowInstallPromptCommand.CustomMessageText = CustomMessageText;
            project.DeployApplicationPs1File.PreRepair.ShowInstallProgressCommand.ShowInstallationProgress = ShowInstallationProgress;
        }

        /// <summary>
        /// Each assignment also passes through ReactOnPropertyChange; the enable flags are set last
        /// so they end up false whatever the cascade set.
        /// </summary>
        protected override void DoClose()
        {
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
            IsAllFieldsEnabled = false;
            IsCountdownTimeEnabled = false;
            IsCustomMessageTextEnabled = false;
            IsDeferTimesEnabled = false;
        }

        protected override bool EvaluateIfEditable(AppDeployToolkit.AppDeployToolkitProject project)
        {
            // The section is editable only when the project's PreRepair section reports a match.
            return project.DeployApplicationPs1File.PreRepair.IsMatch;
        }

        /// <summary>
        /// These four enable flags are only UI state, so changes to them are not broadcast as
        /// project changes.
        /// </summary>
        private static readonly HashSet<string> SilentProperties = new HashSet<string>()
        {
            nameof(IsAllFieldsEnabled),
            nameof(IsCountdownTimeEnabled),
            nameof(IsCustomMessageTextEnabled),
            nameof(IsDeferTimesEnabled)
        };

        /// <summary>
        /// Derives enable flags and default values from the option that changed. Assignments made
        /// here raise their own notifications and re-enter this method, so one user action can
        /// cascade.
        /// </summary>
        private void ReactOnPropertyChange(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(ShowInstallationWelcome))
            {
                IsAllFieldsEnabled = ShowInstallationWelcome;
                if (!IsAllFieldsEnabled)
                {
                    // Clearing ProcessesToClose re-enters this method and also resets
                    // CountdownTime and IsCountdownTimeEnabled, and clearing AllowDefer resets the
                    // defer count. The explicit assignments below repeat those results directly.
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
                IsCustomMessageTextEnabled = ShowCustomMessage;
                if (!IsCustomMessageTextEnabled)
                {
                    CustomMessageText = null;
                }
            }
            else if (args.PropertyName == nameof(AllowDefer) || args.PropertyName == nameof(AllowDeferCloseApps))
            {
                // Turning on either defer option enables the count and sets it to 3. Any toggle of
                // either flag resets a count the user has already entered.
                if (AllowDefer || AllowDeferCloseApps)
                {
                    IsDeferTimesEnabled = true;
                    DefereTimes = 3;

                    // The two defer options exclude each other, and the one just switched on wins.
                    // For example, with AllowDefer on, switching AllowDeferCloseApps on sets
                    // AllowDefer to false. That re-enters this method, where AllowDeferCloseApps
                    // alone keeps the count enabled at 3.
                    if (AllowDefer && AllowDeferCloseApps)
                    {
                        if (args.PropertyName == nameof(AllowDeferCloseApps))
                        {
                            AllowDefer = false;
                        }
                        else if (args.PropertyName == nameof(AllowDefer))
                        {
                            AllowDeferCloseApps = false;
                        }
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
                // A non-empty process list turns on the countdown with a default of 3600. Every
                // edit of the list, including each executable appended, sets it back to that
                // default.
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

        /// <summary>
        /// Send the GlobalPropertyChangedEvent if <paramref name="args"/> is not about properties mentioned in <see cref="SilentProperties"/>.
        /// </summary>
        /// <param name="args">The <see cref="PropertyChangedEventArgs"/></param>
        private void RaiseGlobalPropertyChangedEvent(PropertyChangedEventArgs args)
        {
            if (!SilentProperties.Contains(args.PropertyName))
            {
                WeakReferenceMessenger.Default.Send(new GlobalPropertyChangedEvent());
            }
        }

        /// <summary>
        /// Adds each executable that is not already in the comma-separated list. For example,
        /// "a.exe" plus ["b.exe", "a.exe"] gives "a.exe,b.exe".
        /// </summary>
        private void AppendProcessesToClose(IEnumerable<string> processes)
        {
            if (processes.IsNotEmpty())
            {
                foreach (var executable in processes)
                {
                    if (ProcessesToClose.IsEmpty())
                    {
                        ProcessesToClose = executable;
                    }
                    else if (!ProcessesToClose.Contains(executable))
                    {
                        ProcessesToClose += "," + executable;
                    }
                }

                // Adding any executable switches the welcome dialog on, which enables the fields.
                // An empty input leaves everything unchanged.
                ShowInstallationWelcome = true;
            }
        }
    }
}
