/*
 * Backs an editor screen for a deployment-toolkit XML configuration, holding one bindable value
 * per setting plus a matching "Enabled" flag for most of them. DoOpen copies every value out of
 * project.AppDeployToolkitXMLConfig and asks the config, by option name, whether each option is
 * enabled. DoSave copies the values back, and DoClose returns value properties to their empty
 * defaults. Every PropertyChanged this object raises is turned into a GlobalPropertyChangedEvent
 * on the default WeakReferenceMessenger, so other parts of the UI hear about edits without holding
 * a reference to this view model. The property set and its backing fields are the only state, and
 * the base class's open, save and close flow decides when the Do* methods run.
 */
using CommunityToolkit.Mvvm.Messaging;

using MasterWrapper.AppDeployToolkit;
using MasterWrapper.UI.Events;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;

namespace MasterWrapper.UI.General
{
    /// <summary>
    /// Mirrors one configuration object as flat properties: 35 value properties (grouped Toolkit_,
    /// MSI_, InstallationUI/Prompt/ShowBalloon and Toast_) and 35 boolean "Enabled" properties,
    /// each named after a value property with "Enabled" appended. All setters go through
    /// SetProperty from the base class, so they share the same change notification and the same
    /// broadcast to the messenger.
    /// </summary>
    public class ConfigViewModel : AbstractAppDeployToolkitEditableViewModel
    {
        /// <summary>
        /// The constructor only wires notification: it calls the base constructor, then subscribes
        /// this instance to its own PropertyChanged event. The handler is attached after base()
        /// returns, so notifications raised inside the base constructor are not forwarded. Field
        /// initializers assign backing fields directly rather than through SetProperty, so
        /// construction itself sends no global message.
        /// </summary>
        public ConfigViewModel() : base()
        {
            // The sender is dropped and only the event args are forwarded, and those args are not
            // used further, so listeners learn that some property changed but not which one or on
            // which instance.
            PropertyChanged += (o, e) => RaiseGlobalPropertyChangedEvent(e);
        }

        /// <summary>
        /// Static, so every instance shares one lookup table from a language key to its display
        /// name. The first entry maps string.Empty to "None", which gives the "no language chosen"
        /// case a real key. Keys such as "ZH-Hans" and "PT-BR" are mixed or upper case and the
        /// dictionary uses the default string comparer, which compares ordinally and
        /// case-sensitively, so "zh-hans" or "en" find no entry. The ReadOnlyDictionary wrapper
        /// exposes no Add or Remove, so callers cannot change the table through this field.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> Languages = new ReadOnlyDictionary<string, string>(new Dictionary<string, string>
        {
            { string.Empty, "None" },
            { "EN", "English" },
            { "FR", "French" },
            { "IT", "Italian" },
            { "NL", "Dutch" },
            { "PL", "Polish" },
            { "ES", "Spanish" },
            { "SV", "Swedish" },
            { "HE", "Hebrew" },
            { "KO", "Korean" },
            { "RU", "Russian" },
            { "HU", "Hungarian" },
            { "FI", "Finnish" },
            { "DA", "Danish" },
            { "DE", "German" },
            { "JA", "Japanese" },
            { "NB", "Norwegian (Bokmål)" },
            { "PT", "Portuguese (Portugal)" },
            { "PT-BR", "Portuguese (Brazil)" },
            { "AR", "Arabic" },
            { "ZH-Hans", "Chinese (Simplified)" },
            { "ZH-Hant", "Chinese (Traditional)" },
            { "SK", "Slovak" },
            { "CZ", "Czech" }
        });

        /// <summary>
        /// Instance wrapper around the static Languages table, giving bindings an instance member
        /// to reach; it returns the same shared dictionary for every instance.
        /// </summary>
        public IReadOnlyDictionary<string, string> AvailableLanguages => Languages;

        #region Toolkit_RequireAdmin

        /// <summary>
        /// Start of the Toolkit_ value properties. Each pairs a private backing field, initialised
        /// to the type default, with a property whose setter goes through SetProperty. DoOpen fills
        /// it from the config, and DoSave writes it back under the same name.
        /// </summary>
        private bool _toolkit_RequireAdmin = false;
        public bool Toolkit_RequireAdmin
        {
            get => _toolkit_RequireAdmin;
            // SetProperty stores the new value into the backing field by ref. Every
            // PropertyChanged it raises reaches the constructor's handler and so also sends one
            // GlobalPropertyChangedEvent; every other setter in this class follows the same
            // pattern.
            set => SetProperty(ref _toolkit_RequireAdmin, value);
        }

        #endregion

        #region Toolkit_TempPath

        /// <summary>
        /// Nullable path string with no validation here: null, empty and relative text are all
        /// stored as given and copied to the config unchanged by DoSave.
        /// </summary>
        private string? _toolkit_TempPath = null;
        public string? Toolkit_TempPath
        {
            get => _toolkit_TempPath;
            set => SetProperty(ref _toolkit_TempPath, value);
        }

        #endregion

        #region Toolkit_RegPath

        private string? _toolkit_RegPath = null;
        public string? Toolkit_RegPath
        {
            get => _toolkit_RegPath;
            set => SetProperty(ref _toolkit_RegPath, value);
        }

        #endregion

        #region Toolkit_LogPath

        private string? _toolkit_LogPath = null;
        public string? Toolkit_LogPath
        {
            get => _toolkit_LogPath;
            set => SetProperty(ref _toolkit_LogPath, value);
        }

        #endregion

        #region Toolkit_TempPathNoAdminRights

        /// <summary>
        /// The *NoAdminRights values are held separately from their plain counterparts
        /// (Toolkit_TempPath, Toolkit_RegPath, Toolkit_LogPath); nothing in this class copies one
        /// into the other or picks between them based on Toolkit_RequireAdmin.
        /// </summary>
        private string? _toolkit_TempPathNoAdminRights = null;
        public string? Toolkit_TempPathNoAdminRights
        {
            get => _toolkit_TempPathNoAdminRights;
            set => SetProperty(ref _toolkit_TempPathNoAdminRights, value);
        }

        #endregion

        #region Toolkit_RegPathNoAdminRights

        private string? _toolkit_RegPathNoAdminRights = null;
        public string? Toolkit_RegPathNoAdminRights
        {
            get => _toolkit_RegPathNoAdminRights;
            set => SetProperty(ref _toolkit_RegPathNoAdminRights, value);
        }

        #endregion

        #region Toolkit_LogPathNoAdminRights

        private string? _toolkit_LogPathNoAdminRights = null;
        public string? Toolkit_LogPathNoAdminRights
        {
            get => _toolkit_LogPathNoAdminRights;
            set => SetProperty(ref _toolkit_LogPathNoAdminRights, value);
        }

        #endregion

        #region Toolkit_CompressLogs

        private bool _toolkit_CompressLogs = false;
        public bool Toolkit_CompressLogs
        {
            get => _toolkit_CompressLogs;
            set => SetProperty(ref _toolkit_CompressLogs, value);
        }

        #endregion

        #region Toolkit_LogStyle

        /// <summary>
        /// Free-text style name; no allowed-values list is enforced here, so whatever string the
        /// config held, or the user entered, is kept and saved back as is.
        /// </summary>
        private string? _toolkit_LogStyle = null;
        public string? Toolkit_LogStyle
        {
            get => _toolkit_LogStyle;
            set => SetProperty(ref _toolkit_LogStyle, value);
        }

        #endregion

        #region Toolkit_LogDebugMessage

        private bool _toolkit_LogDebugMessage = false;
        public bool Toolkit_LogDebugMessage
        {
            get => _toolkit_LogDebugMessage;
            set => SetProperty(ref _toolkit_LogDebugMessage, value);
        }

        #endregion

        #region Toolkit_LogMaxSize

        /// <summary>
        /// Plain int with no range check in this class; zero, the initial value, and negative
        /// numbers are accepted and saved unchanged.
        /// </summary>
        private int _toolkit_LogMaxSize = 0;
        public int Toolkit_LogMaxSize
        {
            get => _toolkit_LogMaxSize;
            set => SetProperty(ref _toolkit_LogMaxSize, value);
        }

        #endregion

        #region Toolkit_LogWriteToHost

        private bool _toolkit_LogWriteToHost = false;
        public bool Toolkit_LogWriteToHost
        {
            get => _toolkit_LogWriteToHost;
            set => SetProperty(ref _toolkit_LogWriteToHost, value);
        }

        #endregion

        #region Toolkit_LogAppend

        /// <summary>
        /// Loaded in DoOpen and written back in DoSave like the other Toolkit_ values; its Enabled
        /// flag is declared further down, after the MSI flags.
        /// </summary>
        private bool _toolkit_LogAppend = false;
        public bool Toolkit_LogAppend
        {
            get => _toolkit_LogAppend;
            set => SetProperty(ref _toolkit_LogAppend, value);
        }

        #endregion

        #region Toolkit_LogMaxHistory

        /// <summary>
        /// Int with no bounds check here; 0 is both the field's start value and what a fresh
        /// instance shows before DoOpen runs.
        /// </summary>
        private int _toolkit_LogMaxHistory = 0;
        public int Toolkit_LogMaxHistory
        {
            get => _toolkit_LogMaxHistory;
            set => SetProperty(ref _toolkit_LogMaxHistory, value);
        }

        #endregion

        #region Toolkit_UseRobocopy

        private bool _toolkit_UseRobocopy = false;
        public bool Toolkit_UseRobocopy
        {
            get => _toolkit_UseRobocopy;
            set => SetProperty(ref _toolkit_UseRobocopy, value);
        }

        #endregion

        #region Toolkit_CachePath

        /// <summary>
        /// Path string handled like the other Toolkit_ paths: null by default and copied both ways
        /// without checks.
        /// </summary>
        private string? _toolkit_CachePath = null;
        public string? Toolkit_CachePath
        {
            get => _toolkit_CachePath;
            set => SetProperty(ref _toolkit_CachePath, value);
        }

        #endregion



        #region MSI_LoggingOptions

        /// <summary>
        /// Start of the MSI_ value properties. Their Enabled flags are filled in DoOpen through
        /// IsToolkit_MSIOptionsEnabled rather than the Toolkit_ lookup, so the config answers them
        /// from a different option group.
        /// </summary>
        private string? _msi_LoggingOptions = null;
        public string? MSI_LoggingOptions
        {
            get => _msi_LoggingOptions;
            set => SetProperty(ref _msi_LoggingOptions, value);
        }

        #endregion

        #region MSI_LogPath

        private string? _msi_LogPath = null;
        public string? MSI_LogPath
        {
            get => _msi_LogPath;
            set => SetProperty(ref _msi_LogPath, value);
        }

        #endregion

        #region MSI_LogPathNoAdminRights

        private string? _msi_LogPathNoAdminRights = null;
        public string? MSI_LogPathNoAdminRights
        {
            get => _msi_LogPathNoAdminRights;
            set => SetProperty(ref _msi_LogPathNoAdminRights, value);
        }

        #endregion

        #region MSI_InstallParams

        /// <summary>
        /// The three parameter strings (install, silent, uninstall) are independent text values;
        /// nothing here joins, splits or checks them.
        /// </summary>
        private string? _msi_InstallParams = null;
        public string? MSI_InstallParams
        {
            get => _msi_InstallParams;
            set => SetProperty(ref _msi_InstallParams, value);
        }

        #endregion

        #region MSI_SilentParams

        private string? _msi_SilentParams = null;
        public string? MSI_SilentParams
        {
            get => _msi_SilentParams;
            set => SetProperty(ref _msi_SilentParams, value);
        }

        #endregion

        #region MSI_UninstallParams

        private string? _msi_UninstallParams = null;
        public string? MSI_UninstallParams
        {
            get => _msi_UninstallParams;
            set => SetProperty(ref _msi_UninstallParams, value);
        }

        #endregion

        #region MSI_MutexWaitTime

        /// <summary>
        /// Int wait time with no unit conversion or range check in this class; the stored number is
        /// exactly what DoSave hands back to the config.
        /// </summary>
        private int _msi_MutexWaitTime = 0;
        public int MSI_MutexWaitTime
        {
            get => _msi_MutexWaitTime;
            set => SetProperty(ref _msi_MutexWaitTime, value);
        }

        #endregion



        #region InstallationUI_LanguageOverride

        /// <summary>
        /// Meant to hold a key of Languages, but the setter does not check membership. After
        /// DoClose it is null, not string.Empty, so a lookup of the "None" entry only succeeds once
        /// a caller sets the value to "" explicitly; a null key would make a dictionary lookup
        /// throw.
        /// </summary>
        private string? _installationUI_LanguageOverride = null;
        public string? InstallationUI_LanguageOverride
        {
            get => _installationUI_LanguageOverride;
            set => SetProperty(ref _installationUI_LanguageOverride, value);
        }

        #endregion

        #region ShowBalloonNotifications

        /// <summary>
        /// Belongs to the UI option group: its Enabled flag is read with IsToolkit_UIOptionsEnabled
        /// even though its name has no InstallationUI prefix.
        /// </summary>
        private bool _showBalloonNotifications = false;
        public bool ShowBalloonNotifications
        {
            get => _showBalloonNotifications;
            set => SetProperty(ref _showBalloonNotifications, value);
        }

        #endregion

        #region InstallationUI_Timeout

        /// <summary>
        /// Int timeout copied both ways unchanged; 0 is its default and its value after DoClose.
        /// </summary>
        private int _installationUI_Timeout = 0;
        public int InstallationUI_Timeout
        {
            get => _installationUI_Timeout;
            set => SetProperty(ref _installationUI_Timeout, value);
        }

        #endregion

        #region InstallationUI_ExitCode

        /// <summary>
        /// Exit codes are plain ints, so any value, including negative ones, is kept and written to
        /// the config as entered.
        /// </summary>
        private int _installationUI_ExitCode = 0;
        public int InstallationUI_ExitCode
        {
            get => _installationUI_ExitCode;
            set => SetProperty(ref _installationUI_ExitCode, value);
        }

        #endregion

        #region InstallationDefer_ExitCode

        private int _installationDefer_ExitCode = 0;
        public int InstallationDefer_ExitCode
        {
            get => _installationDefer_ExitCode;
            set => SetProperty(ref _installationDefer_ExitCode, value);
        }

        #endregion

        #region InstallationPrompt_PersistInterval

        /// <summary>
        /// The two PersistInterval values, the prompt one and the restart-prompt one, are separate
        /// settings with separate Enabled flags; changing one does not touch the other.
        /// </summary>
        private int _installationPrompt_PersistInterval = 0;
        public int InstallationPrompt_PersistInterval
        {
            get => _installationPrompt_PersistInterval;
            set => SetProperty(ref _installationPrompt_PersistInterval, value);
        }

        #endregion

        #region InstallationRestartPrompt_PersistInterval

        private int _installationRestartPrompt_PersistInterval = 0;
        public int InstallationRestartPrompt_PersistInterval
        {
            get => _installationRestartPrompt_PersistInterval;
            set => SetProperty(ref _installationRestartPrompt_PersistInterval, value);
        }

        #endregion

        #region InstallationPromptToSave_Timeout

        private int _installationPromptToSave_Timeout = 0;
        public int InstallationPromptToSave_Timeout
        {
            get => _installationPromptToSave_Timeout;
            set => SetProperty(ref _installationPromptToSave_Timeout, value);
        }

        #endregion

        #region InstallationWelcomePrompt_DynamicRunningProcessEvaluation

        /// <summary>
        /// This flag and the interval below are stored independently; setting the interval does not
        /// switch the flag on, and turning the flag off leaves the interval value in place.
        /// </summary>
        private bool _installationWelcomePrompt_DynamicRunningProcessEvaluation = false;
        public bool InstallationWelcomePrompt_DynamicRunningProcessEvaluation
        {
            get => _installationWelcomePrompt_DynamicRunningProcessEvaluation;
            set => SetProperty(ref _installationWelcomePrompt_DynamicRunningProcessEvaluation, value);
        }

        #endregion

        #region InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval

        private int _installationWelcomePrompt_DynamicRunningProcessEvaluationInterval = 0;
        public int InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval
        {
            get => _installationWelcomePrompt_DynamicRunningProcessEvaluationInterval;
            set => SetProperty(ref _installationWelcomePrompt_DynamicRunningProcessEvaluationInterval, value);
        }

        #endregion



        #region Toast_Disable

        /// <summary>
        /// Start of the Toast_ value properties; their Enabled flags are read through
        /// IsToolkit_Toast_OptionsEnabled.
        /// </summary>
        private bool _toast_Disable = false;
        public bool Toast_Disable
        {
            get => _toast_Disable;
            set => SetProperty(ref _toast_Disable, value);
        }

        #endregion

        #region Toast_AppName

        /// <summary>
        /// Nullable display string copied both ways unchanged and reset to null by DoClose.
        /// </summary>
        private string? _toast_AppName = null;
        public string? Toast_AppName
        {
            get => _toast_AppName;
            set => SetProperty(ref _toast_AppName, value);
        }

        #endregion




        #region Toolkit_RequireAdminEnabled

        /// <summary>
        /// Start of the Enabled flags. Each is set only from the config's answer in DoOpen and by
        /// the user; DoSave does not write any of them, and nothing in this class links a flag to
        /// its value property. For example, setting Toolkit_TempPathEnabled to false leaves
        /// Toolkit_TempPath, and what DoSave writes for it, unchanged.
        /// </summary>
        private bool _toolkit_RequireAdminEnabled = false;
        public bool Toolkit_RequireAdminEnabled
        {
            get => _toolkit_RequireAdminEnabled;
            set => SetProperty(ref _toolkit_RequireAdminEnabled, value);
        }

        #endregion

        #region Toolkit_TempPathEnabled

        private bool _toolkit_TempPathEnabled = false;
        public bool Toolkit_TempPathEnabled
        {
            get => _toolkit_TempPathEnabled;
            set => SetProperty(ref _toolkit_TempPathEnabled, value);
        }

        #endregion

        #region Toolkit_RegPathEnabled

        private bool _toolkit_RegPathEnabled = false;
        public bool Toolkit_RegPathEnabled
        {
            get => _toolkit_RegPathEnabled;
            set => SetProperty(ref _toolkit_RegPathEnabled, value);
        }

        #endregion

        #region Toolkit_LogPathEnabled

        private bool _toolkit_LogPathEnabled = false;
        public bool Toolkit_LogPathEnabled
        {
            get => _toolkit_LogPathEnabled;
            set => SetProperty(ref _toolkit_LogPathEnabled, value);
        }

        #endregion

        #region Toolkit_TempPathNoAdminRightsEnabled

        /// <summary>
        /// Flags for the NoAdminRights paths are looked up under the full property names, e.g.
        /// "Toolkit_TempPathNoAdminRights", so each is answered separately from the plain path's
        /// flag.
        /// </summary>
        private bool _toolkit_TempPathNoAdminRightsEnabled = false;
        public bool Toolkit_TempPathNoAdminRightsEnabled
        {
            get => _toolkit_TempPathNoAdminRightsEnabled;
            set => SetProperty(ref _toolkit_TempPathNoAdminRightsEnabled, value);
        }

        #endregion

        #region Toolkit_RegPathNoAdminRightsEnabled

        private bool _toolkit_RegPathNoAdminRightsEnabled = false;
        public bool Toolkit_RegPathNoAdminRightsEnabled
        {
            get => _toolkit_RegPathNoAdminRightsEnabled;
            set => SetProperty(ref _toolkit_RegPathNoAdminRightsEnabled, value);
        }

        #endregion

        #region Toolkit_LogPathNoAdminRightsEnabled

        private bool _toolkit_LogPathNoAdminRightsEnabled = false;
        public bool Toolkit_LogPathNoAdminRightsEnabled
        {
            get => _toolkit_LogPathNoAdminRightsEnabled;
            set => SetProperty(ref _toolkit_LogPathNoAdminRightsEnabled, value);
        }

        #endregion

        #region Toolkit_CompressLogsEnabled

        private bool _toolkit_CompressLogsEnabled = false;
        public bool Toolkit_CompressLogsEnabled
        {
            get => _toolkit_CompressLogsEnabled;
            set => SetProperty(ref _toolkit_CompressLogsEnabled, value);
        }

        #endregion

        #region Toolkit_LogStyleEnabled

        private bool _toolkit_LogStyleEnabled = false;
        public bool Toolkit_LogStyleEnabled
        {
            get => _toolkit_LogStyleEnabled;
            set => SetProperty(ref _toolkit_LogStyleEnabled, value);
        }

        #endregion

        #region Toolkit_LogDebugMessageEnabled

        private bool _toolkit_LogDebugMessageEnabled = false;
        public bool Toolkit_LogDebugMessageEnabled
        {
            get => _toolkit_LogDebugMessageEnabled;
            set => SetProperty(ref _toolkit_LogDebugMessageEnabled, value);
        }

        #endregion

        #region Toolkit_LogMaxSizeEnabled

        private bool _toolkit_LogMaxSizeEnabled = false;
        public bool Toolkit_LogMaxSizeEnabled
        {
            get => _toolkit_LogMaxSizeEnabled;
            set => SetProperty(ref _toolkit_LogMaxSizeEnabled, value);
        }

        #endregion

        #region Toolkit_LogWriteToHostEnabled

        private bool _toolkit_LogWriteToHostEnabled = false;
        public bool Toolkit_LogWriteToHostEnabled
        {
            get => _toolkit_LogWriteToHostEnabled;
            set => SetProperty(ref _toolkit_LogWriteToHostEnabled, value);
        }

        #endregion



        #region MSI_LoggingOptionsEnabled

        /// <summary>
        /// First MSI flag; DoOpen fills it from the MSI option group instead of the Toolkit_ group.
        /// </summary>
        private bool _msi_LoggingOptionsEnabled = false;
        public bool MSI_LoggingOptionsEnabled
        {
            get => _msi_LoggingOptionsEnabled;
            set => SetProperty(ref _msi_LoggingOptionsEnabled, value);
        }

        #endregion



        #region Toolkit_LogAppendEnabled

        /// <summary>
        /// Declared after the MSI flag, yet DoOpen reads it with IsToolkit_OptionsEnabled, the same
        /// as the other Toolkit_ flags; position in the file does not decide which group it belongs
        /// to.
        /// </summary>
        private bool _toolkit_LogAppendEnabled = false;
        public bool Toolkit_LogAppendEnabled
        {
            get => _toolkit_LogAppendEnabled;
            set => SetProperty(ref _toolkit_LogAppendEnabled, value);
        }

        #endregion

        #region Toolkit_LogMaxHistoryEnabled

        private bool _toolkit_LogMaxHistoryEnabled = false;
        public bool Toolkit_LogMaxHistoryEnabled
        {
            get => _toolkit_LogMaxHistoryEnabled;
            set => SetProperty(ref _toolkit_LogMaxHistoryEnabled, value);
        }

        #endregion

        #region Toolkit_UseRobocopyEnabled

        private bool _toolkit_UseRobocopyEnabled = false;
        public bool Toolkit_UseRobocopyEnabled
        {
            get => _toolkit_UseRobocopyEnabled;
            set => SetProperty(ref _toolkit_UseRobocopyEnabled, value);
        }

        #endregion

        #region Toolkit_CachePathEnabled

        private bool _toolkit_CachePathEnabled = false;
        public bool Toolkit_CachePathEnabled
        {
            get => _toolkit_CachePathEnabled;
            set => SetProperty(ref _toolkit_CachePathEnabled, value);
        }

        #endregion



        #region MSI_LogPathEnabled

        /// <summary>
        /// Filled through IsToolkit_MSIOptionsEnabled("MSI_LogPath"); renaming this property does
        /// not change that lookup string.
        /// </summary>
        private bool _msi_LogPathEnabled = false;
        public bool MSI_LogPathEnabled
        {
            get => _msi_LogPathEnabled;
            set => SetProperty(ref _msi_LogPathEnabled, value);
        }

        #endregion

        #region MSI_LogPathNoAdminRightsEnabled

        private bool _msi_LogPathNoAdminRightsEnabled = false;
        public bool MSI_LogPathNoAdminRightsEnabled
        {
            get => _msi_LogPathNoAdminRightsEnabled;
            set => SetProperty(ref _msi_LogPathNoAdminRightsEnabled, value);
        }

        #endregion

        #region MSI_InstallParamsEnabled

        private bool _msi_InstallParamsEnabled = false;
        public bool MSI_InstallParamsEnabled
        {
            get => _msi_InstallParamsEnabled;
            set => SetProperty(ref _msi_InstallParamsEnabled, value);
        }

        #endregion

        #region MSI_SilentParamsEnabled

        private bool _msi_SilentParamsEnabled = false;
        public bool MSI_SilentParamsEnabled
        {
            get => _msi_SilentParamsEnabled;
            set => SetProperty(ref _msi_SilentParamsEnabled, value);
        }

        #endregion

        #region MSI_UninstallParamsEnabled

        private bool _msi_UninstallParamsEnabled = false;
        public bool MSI_UninstallParamsEnabled
        {
            get => _msi_UninstallParamsEnabled;
            set => SetProperty(ref _msi_UninstallParamsEnabled, value);
        }

        #endregion

        #region MSI_MutexWaitTimeEnabled

        private bool _msi_MutexWaitTimeEnabled = false;
        public bool MSI_MutexWaitTimeEnabled
        {
            get => _msi_MutexWaitTimeEnabled;
            set => SetProperty(ref _msi_MutexWaitTimeEnabled, value);
        }

        #endregion



        #region InstallationUI_LanguageOverrideEnabled

        /// <summary>
        /// Start of the UI-group flags; DoOpen reads all ten of them with
        /// IsToolkit_UIOptionsEnabled.
        /// </summary>
        private bool _installationUI_LanguageOverrideEnabled = false;
        public bool InstallationUI_LanguageOverrideEnabled
        {
            get => _installationUI_LanguageOverrideEnabled;
            set => SetProperty(ref _installationUI_LanguageOverrideEnabled, value);
        }

        #endregion

        #region ShowBalloonNotificationsEnabled

        private bool _showBalloonNotificationsEnabled = false;
        public bool ShowBalloonNotificationsEnabled
        {
            get => _showBalloonNotificationsEnabled;
            set => SetProperty(ref _showBalloonNotificationsEnabled, value);
        }

        #endregion

        #region InstallationUI_TimeoutEnabled

        private bool _installationUI_TimeoutEnabled = false;
        public bool InstallationUI_TimeoutEnabled
        {
            get => _installationUI_TimeoutEnabled;
            set => SetProperty(ref _installationUI_TimeoutEnabled, value);
        }

        #endregion

        #region InstallationUI_ExitCodeEnabled

        private bool _installationUI_ExitCodeEnabled = false;
        public bool InstallationUI_ExitCodeEnabled
        {
            get => _installationUI_ExitCodeEnabled;
            set => SetProperty(ref _installationUI_ExitCodeEnabled, value);
        }

        #endregion

        #region InstallationDefer_ExitCodeEnabled

        private bool _installationDefer_ExitCodeEnabled = false;
        public bool InstallationDefer_ExitCodeEnabled
        {
            get => _installationDefer_ExitCodeEnabled;
            set => SetProperty(ref _installationDefer_ExitCodeEnabled, value);
        }

        #endregion

        #region InstallationPrompt_PersistIntervalEnabled

        private bool _installationPrompt_PersistIntervalEnabled = false;
        public bool InstallationPrompt_PersistIntervalEnabled
        {
            get => _installationPrompt_PersistIntervalEnabled;
            set => SetProperty(ref _installationPrompt_PersistIntervalEnabled, value);
        }

        #endregion

        #region InstallationRestartPrompt_PersistIntervalEnabled

        private bool _installationRestartPrompt_PersistIntervalEnabled = false;
        public bool InstallationRestartPrompt_PersistIntervalEnabled
        {
            get => _installationRestartPrompt_PersistIntervalEnabled;
            set => SetProperty(ref _installationRestartPrompt_PersistIntervalEnabled, value);
        }

        #endregion

        #region InstallationPromptToSave_TimeoutEnabled

        private bool _installationPromptToSave_TimeoutEnabled = false;
        public bool InstallationPromptToSave_TimeoutEnabled
        {
            get => _installationPromptToSave_TimeoutEnabled;
            set => SetProperty(ref _installationPromptToSave_TimeoutEnabled, value);
        }

        #endregion

        #region InstallationWelcomePrompt_DynamicRunningProcessEvaluationEnabled

        private bool _installationWelcomePrompt_DynamicRunningProcessEvaluationEnabled = false;
        public bool InstallationWelcomePrompt_DynamicRunningProcessEvaluationEnabled
        {
            get => _installationWelcomePrompt_DynamicRunningProcessEvaluationEnabled;
            set => SetProperty(ref _installationWelcomePrompt_DynamicRunningProcessEvaluationEnabled, value);
        }

        #endregion

        #region InstallationWelcomePrompt_DynamicRunningProcessEvaluationIntervalEnabled

        private bool _installationWelcomePrompt_DynamicRunningProcessEvaluationIntervalEnabled = false;
        public bool InstallationWelcomePrompt_DynamicRunningProcessEvaluationIntervalEnabled
        {
            get => _installationWelcomePrompt_DynamicRunningProcessEvaluationIntervalEnabled;
            set => SetProperty(ref _installationWelcomePrompt_DynamicRunningProcessEvaluationIntervalEnabled, value);
        }

        #endregion



        #region Toast_DisableEnabled

        /// <summary>
        /// The two Toast flags close the list and are the only ones read through
        /// IsToolkit_Toast_OptionsEnabled.
        /// </summary>
        private bool _toast_DisableEnabled = false;
        public bool Toast_DisableEnabled
        {
            get => _toast_DisableEnabled;
            set => SetProperty(ref _toast_DisableEnabled, value);
        }

        #endregion

        #region Toast_AppNameEnabled

        private bool _toast_AppNameEnabled = false;
        public bool Toast_AppNameEnabled
        {
            get => _toast_AppNameEnabled;
            set => SetProperty(ref _toast_AppNameEnabled, value);
        }

        #endregion

        /// <summary>
        /// Loads the view model from the project's XML config object: first the 35 values, then the
        /// 35 Enabled flags. Each assignment goes through a setter, so each one that raises
        /// PropertyChanged also sends a GlobalPropertyChangedEvent; opening a project can therefore
        /// send up to 70 messages in a row. AppDeployToolkitXMLConfig is dereferenced without a
        /// null check, so this relies on the same non-null config that EvaluateIfEditable tests.
        /// </summary>
        protected override void DoOpen(AppDeployToolkitProject project)
        {
            // Values are copied one by one, property name to property name, with no conversion;
            // adding a setting means adding a line here and a matching line in DoSave.
            Toolkit_RequireAdmin = project.AppDeployToolkitXMLConfig.Toolkit_RequireAdmin;
            Toolkit_TempPath = project.AppDeployToolkitXMLConfig.Toolkit_TempPath;
            Toolkit_RegPath = project.AppDeployToolkitXMLConfig.Toolkit_RegPath;
            Toolkit_LogPath = project.AppDeployToolkitXMLConfig.Toolkit_LogPath;
            // The RegPath value is read before the TempPath one in the NoAdminRights trio; the
            // setters do not depend on each other, so this order has no effect on the result.
            Toolkit_RegPathNoAdminRights = project.AppDeployToolkitXMLConfig.Toolkit_RegPathNoAdminRights;
            Toolkit_TempPathNoAdminRights = project.AppDeployToolkitXMLConfig.Toolkit_TempPathNoAdminRights;
            Toolkit_LogPathNoAdminRights = project.AppDeployToolkitXMLConfig.Toolkit_LogPathNoAdminRights;
            Toolkit_CompressLogs = project.AppDeployToolkitXMLConfig.Toolkit_CompressLogs;
            Toolkit_LogStyle = project.AppDeployToolkitXMLConfig.Toolkit_LogStyle;
            Toolkit_LogDebugMessage = project.AppDeployToolkitXMLConfig.Toolkit_LogDebugMessage;
            Toolkit_LogMaxSize = project.AppDeployToolkitXMLConfig.Toolkit_LogMaxSize;
            Toolkit_LogWriteToHost = project.AppDeployToolkitXMLConfig.Toolkit_LogWriteToHost;
            Toolkit_LogAppend = project.AppDeployToolkitXMLConfig.Toolkit_LogAppend;
            Toolkit_LogMaxHistory = project.AppDeployToolkitXMLConfig.Toolkit_LogMaxHistory;
            Toolkit_UseRobocopy = project.AppDeployToolkitXMLConfig.Toolkit_UseRobocopy;
            Toolkit_CachePath = project.AppDeployToolkitXMLConfig.Toolkit_CachePath;
            MSI_LoggingOptions = project.AppDeployToolkitXMLConfig.MSI_LoggingOptions;
            MSI_LogPath = project.AppDeployToolkitXMLConfig.MSI_LogPath;
            MSI_LogPathNoAdminRights = project.AppDeployToolkitXMLConfig.MSI_LogPathNoAdminRights;
            MSI_InstallParams = project.AppDeployToolkitXMLConfig.MSI_InstallParams;
            MSI_SilentParams = project.AppDeployToolkitXMLConfig.MSI_SilentParams;
            MSI_UninstallParams = project.AppDeployToolkitXMLConfig.MSI_UninstallParams;
            MSI_MutexWaitTime = project.AppDeployToolkitXMLConfig.MSI_MutexWaitTime;
            InstallationUI_LanguageOverride = project.AppDeployToolkitXMLConfig.InstallationUI_LanguageOverride;
            ShowBalloonNotifications = project.AppDeployToolkitXMLConfig.ShowBalloonNotifications;
            InstallationUI_Timeout = project.AppDeployToolkitXMLConfig.InstallationUI_Timeout;
            InstallationUI_ExitCode = project.AppDeployToolkitXMLConfig.InstallationUI_ExitCode;
            InstallationDefer_ExitCode = project.AppDeployToolkitXMLConfig.InstallationDefer_ExitCode;
            InstallationPrompt_PersistInterval = project.AppDeployToolkitXMLConfig.InstallationPrompt_PersistInterval;
            InstallationRestartPrompt_PersistInterval = project.AppDeployToolkitXMLConfig.InstallationRestartPrompt_PersistInterval;
            InstallationPromptToSave_Timeout = project.AppDeployToolkitXMLConfig.InstallationPromptToSave_Timeout;
            InstallationWelcomePrompt_DynamicRunningProcessEvaluation = project.AppDeployToolkitXMLConfig.InstallationWelcomePrompt_DynamicRunningProcessEvaluation;
            InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval = project.AppDeployToolkitXMLConfig.InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval;
            Toast_Disable = project.AppDeployToolkitXMLConfig.Toast_Disable;
            Toast_AppName = project.AppDeployToolkitXMLConfig.Toast_AppName;
            // Flags are looked up by string, and each string equals the value property's name.
            // These strings are not tied to the properties by the compiler, so renaming a property
            // must be matched by hand here.
            Toolkit_RequireAdminEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_OptionsEnabled("Toolkit_RequireAdmin");
            Toolkit_TempPathEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_OptionsEnabled("Toolkit_TempPath");
            Toolkit_RegPathEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_OptionsEnabled("Toolkit_RegPath");
            Toolkit_LogPathEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_OptionsEnabled("Toolkit_LogPath");
            Toolkit_TempPathNoAdminRightsEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_OptionsEnabled("Toolkit_TempPathNoAdminRights");
            Toolkit_RegPathNoAdminRightsEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_OptionsEnabled("Toolkit_RegPathNoAdminRights");
            Toolkit_LogPathNoAdminRightsEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_OptionsEnabled("Toolkit_LogPathNoAdminRights");
            Toolkit_CompressLogsEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_OptionsEnabled("Toolkit_CompressLogs");
            Toolkit_LogStyleEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_OptionsEnabled("Toolkit_LogStyle");
            Toolkit_LogDebugMessageEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_OptionsEnabled("Toolkit_LogDebugMessage");
            Toolkit_LogMaxSizeEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_OptionsEnabled("Toolkit_LogMaxSize");
            Toolkit_LogWriteToHostEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_OptionsEnabled("Toolkit_LogWriteToHost");
            Toolkit_LogAppendEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_OptionsEnabled("Toolkit_LogAppend");
            Toolkit_LogMaxHistoryEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_OptionsEnabled("Toolkit_LogMaxHistory");
            Toolkit_UseRobocopyEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_OptionsEnabled("Toolkit_UseRobocopy");
            Toolkit_CachePathEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_OptionsEnabled("Toolkit_CachePath");
            // The MSI flags use their own lookup method, so a name placed in the wrong group's
            // call is answered by that other group.
            MSI_LoggingOptionsEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_MSIOptionsEnabled("MSI_LoggingOptions");
            MSI_LogPathEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_MSIOptionsEnabled("MSI_LogPath");
            MSI_LogPathNoAdminRightsEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_MSIOptionsEnabled("MSI_LogPathNoAdminRights");
            MSI_InstallParamsEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_MSIOptionsEnabled("MSI_InstallParams");
            MSI_SilentParamsEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_MSIOptionsEnabled("MSI_SilentParams");
            MSI_UninstallParamsEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_MSIOptionsEnabled("MSI_UninstallParams");
            MSI_MutexWaitTimeEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_MSIOptionsEnabled("MSI_MutexWaitTime");
            // The UI lookup covers ShowBalloonNotifications and the Prompt and Defer settings as
            // well as the InstallationUI_ names.
            InstallationUI_LanguageOverrideEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_UIOptionsEnabled("InstallationUI_LanguageOverride");
            ShowBalloonNotificationsEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_UIOptionsEnabled("ShowBalloonNotifications");
            InstallationUI_TimeoutEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_UIOptionsEnabled("InstallationUI_Timeout");
            InstallationUI_ExitCodeEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_UIOptionsEnabled("InstallationUI_ExitCode");
            InstallationDefer_ExitCodeEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_UIOptionsEnabled("InstallationDefer_ExitCode");
            InstallationPrompt_PersistIntervalEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_UIOptionsEnabled("InstallationPrompt_PersistInterval");
            InstallationRestartPrompt_PersistIntervalEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_UIOptionsEnabled("InstallationRestartPrompt_PersistInterval");
            InstallationPromptToSave_TimeoutEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_UIOptionsEnabled("InstallationPromptToSave_Timeout");
            InstallationWelcomePrompt_DynamicRunningProcessEvaluationEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_UIOptionsEnabled("InstallationWelcomePrompt_DynamicRunningProcessEvaluation");
            InstallationWelcomePrompt_DynamicRunningProcessEvaluationIntervalEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_UIOptionsEnabled("InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval");
            // Toast flags come from the fourth lookup method; the four methods together answer all
            // 35 flags loaded in this method.
            Toast_DisableEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_Toast_OptionsEnabled("Toast_Disable");
            Toast_AppNameEnabled = project.AppDeployToolkitXMLConfig.IsToolkit_Toast_OptionsEnabled("Toast_AppName");
        }

        /// <summary>
        /// Writes the 35 value properties back onto the project's config object, in the same order
        /// DoOpen reads them. Only values are written: the Enabled flags have no matching
        /// assignment here, so toggling a flag in the UI does not reach the config through this
        /// method.
        /// </summary>
        protected override void DoSave(AppDeployToolkitProject project)
        {
            // Direct assignment, with no check of range, format or null; the config receives
            // exactly what the user left in each property.
            project.AppDeployToolkitXMLConfig.Toolkit_RequireAdmin = Toolkit_RequireAdmin;
            project.AppDeployToolkitXMLConfig.Toolkit_TempPath = Toolkit_TempPath;
            project.AppDeployToolkitXMLConfig.Toolkit_RegPath = Toolkit_RegPath;
            project.AppDeployToolkitXMLConfig.Toolkit_LogPath = Toolkit_LogPath;
            project.AppDeployToolkitXMLConfig.Toolkit_RegPathNoAdminRights = Toolkit_RegPathNoAdminRights;
            project.AppDeployToolkitXMLConfig.Toolkit_TempPathNoAdminRights = Toolkit_TempPathNoAdminRights;
            project.AppDeployToolkitXMLConfig.Toolkit_LogPathNoAdminRights = Toolkit_LogPathNoAdminRights;
            project.AppDeployToolkitXMLConfig.Toolkit_CompressLogs = Toolkit_CompressLogs;
            project.AppDeployToolkitXMLConfig.Toolkit_LogStyle = Toolkit_LogStyle;
            project.AppDeployToolkitXMLConfig.Toolkit_LogDebugMessage = Toolkit_LogDebugMessage;
            project.AppDeployToolkitXMLConfig.Toolkit_LogMaxSize = Toolkit_LogMaxSize;
            project.AppDeployToolkitXMLConfig.Toolkit_LogWriteToHost = Toolkit_LogWriteToHost;
            project.AppDeployToolkitXMLConfig.Toolkit_LogAppend = Toolkit_LogAppend;
            project.AppDeployToolkitXMLConfig.Toolkit_LogMaxHistory = Toolkit_LogMaxHistory;
            project.AppDeployToolkitXMLConfig.Toolkit_UseRobocopy = Toolkit_UseRobocopy;
            project.AppDeployToolkitXMLConfig.Toolkit_CachePath = Toolkit_CachePath;
            project.AppDeployToolkitXMLConfig.MSI_LoggingOptions = MSI_LoggingOptions;
            project.AppDeployToolkitXMLConfig.MSI_LogPath = MSI_LogPath;
            project.AppDeployToolkitXMLConfig.MSI_LogPathNoAdminRights = MSI_LogPathNoAdminRights;
            project.AppDeployToolkitXMLConfig.MSI_InstallParams = MSI_InstallParams;
            project.AppDeployToolkitXMLConfig.MSI_SilentParams = MSI_SilentParams;
            project.AppDeployToolkitXMLConfig.MSI_UninstallParams = MSI_UninstallParams;
            project.AppDeployToolkitXMLConfig.MSI_MutexWaitTime = MSI_MutexWaitTime;
            project.AppDeployToolkitXMLConfig.InstallationUI_LanguageOverride = InstallationUI_LanguageOverride;
            project.AppDeployToolkitXMLConfig.ShowBalloonNotifications = ShowBalloonNotifications;
            project.AppDeployToolkitXMLConfig.InstallationUI_Timeout = InstallationUI_Timeout;
            project.AppDeployToolkitXMLConfig.InstallationUI_ExitCode = InstallationUI_ExitCode;
            project.AppDeployToolkitXMLConfig.InstallationDefer_ExitCode = InstallationDefer_ExitCode;
            project.AppDeployToolkitXMLConfig.InstallationPrompt_PersistInterval = InstallationPrompt_PersistInterval;
            project.AppDeployToolkitXMLConfig.InstallationRestartPrompt_PersistInterval = InstallationRestartPrompt_PersistInterval;
            project.AppDeployToolkitXMLConfig.InstallationPromptToSave_Timeout = InstallationPromptToSave_Timeout;
            project.AppDeployToolkitXMLConfig.InstallationWelcomePrompt_DynamicRunningProcessEvaluation = InstallationWelcomePrompt_DynamicRunningProcessEvaluation;
            project.AppDeployToolkitXMLConfig.InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval = InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval;
            project.AppDeployToolkitXMLConfig.Toast_Disable = Toast_Disable;
            project.AppDeployToolkitXMLConfig.Toast_AppName = Toast_AppName;
        }

        /// <summary>
        /// Clears the editor by setting value properties back to false, null or 0, the same values
        /// the backing fields start with. These go through the setters, so each change that raises
        /// PropertyChanged also broadcasts a GlobalPropertyChangedEvent. The Enabled flags are not
        /// touched here and keep the values DoOpen or the user gave them.
        /// </summary>
        protected override void DoClose()
        {

            // Resetting one field at a time means listeners that react to each message may see a
            // half-cleared state until the last assignment runs.
            Toolkit_RequireAdmin = false;
            Toolkit_TempPath = null;
            Toolkit_RegPath = null;
            Toolkit_LogPath = null;
            Toolkit_TempPathNoAdminRights = null;
            Toolkit_LogPathNoAdminRights = null;
            Toolkit_CompressLogs = false;
            Toolkit_LogStyle = null;
            Toolkit_LogDebugMessage = false;
            Toolkit_LogMaxSize = 0;
            Toolkit_LogWriteToHost = false;
            MSI_LoggingOptions = null;
            MSI_LogPath = null;
            MSI_LogPathNoAdminRights = null;
            MSI_InstallParams = null;
            MSI_SilentParams = null;
            MSI_UninstallParams = null;
            MSI_MutexWaitTime = 0;
            // Reset to null rather than string.Empty, so after closing it does not match the
            // "None" key in Languages.
            InstallationUI_LanguageOverride = null;
            ShowBalloonNotifications = false;
            InstallationUI_Timeout = 0;
            InstallationUI_ExitCode = 0;
            InstallationDefer_ExitCode = 0;
            InstallationPrompt_PersistInterval = 0;
            InstallationRestartPrompt_PersistInterval = 0;
            InstallationPromptToSave_Timeout = 0;
            InstallationWelcomePrompt_DynamicRunningProcessEvaluation = false;
            InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval = 0;
            Toast_Disable = false;
            Toast_AppName = null;
        }


        /// <summary>
        /// Reports the view model as editable only when the project has an XML config object. That
        /// is the same object DoOpen and DoSave dereference without checking, so a project whose
        /// config is null gets false here.
        /// </summary>
        protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
        {
            return project.AppDeployToolkitXMLConfig != null;
        }

        /// <summary>
        /// Ignores the args it receives and sends a fresh, empty GlobalPropertyChangedEvent, so
        /// every kind of change on this object produces the same message.
        /// </summary>
        private void RaiseGlobalPropertyChangedEvent(PropertyChangedEventArgs args)
        {
            // WeakReferenceMessenger.Default is the process-wide shared messenger; Send hands the
            // message to every recipient registered for GlobalPropertyChangedEvent. Because that
            // messenger holds recipients weakly, this class needs no unsubscribe step for them.
            WeakReferenceMessenger.Default.Send(new GlobalPropertyChangedEvent());
        }
    }
}
