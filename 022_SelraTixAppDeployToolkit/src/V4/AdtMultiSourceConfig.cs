
/*
 * Presents two AdtConfig layers as one IAdtConfig. Each getter goes through GetValue, which reads
 * the option from the user layer if that layer reports it present, otherwise from the module
 * layer, otherwise returns the type's default. Every setter writes only to the user layer, and
 * LatestVersion and RemoveConfigOption also touch only the user layer, so nothing here writes to
 * the module layer directly. Save calls ConsolidateWith on the user layer, passing the module
 * layer, and then saves the user layer to the target directory.
 */
namespace SelraTix.AppDeployToolkit.V4
{
    /// <summary>
    /// Combines two ADT configuration layers, preferring values from the
    /// primary (user) config when present and falling back to the secondary
    /// (module) config.
    /// </summary>
    public class AdtMultiSourceConfig : IAdtConfig
    {
        /// <summary>
        /// Primary layer: checked first on every read, and the only target of writes, removals and
        /// Save.
        /// </summary>
        private readonly AdtConfig _userConfig;
        /// <summary>
        /// Fallback layer: read only when the user layer reports an option absent, and handed to
        /// ConsolidateWith when saving.
        /// </summary>
        private readonly AdtConfig _moduleConfig;

        /// <param name="userConfig">The primary configuration (typically the user-supplied config).</param>
        /// <param name="moduleConfig">The fallback configuration (typically the ADT module's default config).</param>
        public AdtMultiSourceConfig(AdtConfig userConfig, AdtConfig moduleConfig)
        {
            // Neither argument is checked for null, so a null layer fails on the first member that
            // reads it rather than here.
            _userConfig = userConfig;
            _moduleConfig = moduleConfig;
        }

        /// <inheritdoc />
        public string LatestVersion => _userConfig.LatestVersion;

        /// <inheritdoc />
        public string Assets_Logo
        {
            // The string passed next to each lambda is the key used for the presence check. It
            // must match the option as both layers look it up, otherwise the check fails in both
            // and a string getter returns null.
            get => GetValue(provider => provider.Assets_Logo, "Assets_Logo");
            // Writes bypass the fallback logic: the value goes straight into the user layer, and
            // the module layer keeps its own value for the same option.
            set => _userConfig.Assets_Logo = value;
        }

        /// <inheritdoc />
        public string Assets_LogoDark
        {
            get => GetValue(provider => provider.Assets_LogoDark, "Assets_LogoDark");
            set => _userConfig.Assets_LogoDark = value;
        }

        /// <inheritdoc />
        public string Assets_Banner
        {
            get => GetValue(provider => provider.Assets_Banner, "Assets_Banner");
            set => _userConfig.Assets_Banner = value;
        }

        /// <inheritdoc />
        public string Assets_TaskBarIcon
        {
            get => GetValue(provider => provider.Assets_TaskBarIcon, "Assets_TaskBarIcon");
            set => _userConfig.Assets_TaskBarIcon = value;
        }

        /// <inheritdoc />
        public string Toolkit_CachePath
        {
            get => GetValue(provider => provider.Toolkit_CachePath, "Toolkit_CachePath");
            set => _userConfig.Toolkit_CachePath = value;
        }

        /// <inheritdoc />
        public bool Toolkit_CompressLogs
        {
            // For bool options, an option absent from both layers reads as false, the same as an
            // explicit false, so callers cannot tell the two apart through this property.
            get => GetValue(provider => provider.Toolkit_CompressLogs, "Toolkit_CompressLogs");
            set => _userConfig.Toolkit_CompressLogs = value;
        }

        /// <inheritdoc />
        public string Toolkit_CompanyName
        {
            get => GetValue(provider => provider.Toolkit_CompanyName, "Toolkit_CompanyName");
            set => _userConfig.Toolkit_CompanyName = value;
        }

        /// <inheritdoc />
        public bool Toolkit_LogAppend
        {
            get => GetValue(provider => provider.Toolkit_LogAppend, "Toolkit_LogAppend");
            set => _userConfig.Toolkit_LogAppend = value;
        }

        /// <inheritdoc />
        public bool Toolkit_LogDebugMessage
        {
            get => GetValue(provider => provider.Toolkit_LogDebugMessage, "Toolkit_LogDebugMessage");
            set => _userConfig.Toolkit_LogDebugMessage = value;
        }

        /// <inheritdoc />
        public int Toolkit_LogMaxHistory
        {
            // Example: if only the module layer lists Toolkit_LogMaxHistory with 10, the user
            // check fails, the module check succeeds and 10 is returned. If neither layer lists
            // it, the result is 0.
            get => GetValue(provider => provider.Toolkit_LogMaxHistory, "Toolkit_LogMaxHistory");
            set => _userConfig.Toolkit_LogMaxHistory = value;
        }

        /// <inheritdoc />
        public int Toolkit_LogMaxSize
        {
            get => GetValue(provider => provider.Toolkit_LogMaxSize, "Toolkit_LogMaxSize");
            set => _userConfig.Toolkit_LogMaxSize = value;
        }

        /// <inheritdoc />
        public string Toolkit_LogPath
        {
            get => GetValue(provider => provider.Toolkit_LogPath, "Toolkit_LogPath");
            set => _userConfig.Toolkit_LogPath = value;
        }

        /// <inheritdoc />
        public string Toolkit_LogPathNoAdminRights
        {
            // The NoAdminRights variants are separate options with their own presence checks. A
            // user value for Toolkit_LogPath does not make Toolkit_LogPathNoAdminRights come from
            // the user layer.
            get => GetValue(provider => provider.Toolkit_LogPathNoAdminRights, "Toolkit_LogPathNoAdminRights");
            set => _userConfig.Toolkit_LogPathNoAdminRights = value;
        }

        /// <inheritdoc />
        public string Toolkit_LogStyle
        {
            get => GetValue(provider => provider.Toolkit_LogStyle, "Toolkit_LogStyle");
            set => _userConfig.Toolkit_LogStyle = value;
        }

        /// <inheritdoc />
        public bool Toolkit_LogWriteToHost
        {
            get => GetValue(provider => provider.Toolkit_LogWriteToHost, "Toolkit_LogWriteToHost");
            set => _userConfig.Toolkit_LogWriteToHost = value;
        }

        /// <inheritdoc />
        public string Toolkit_RegPath
        {
            get => GetValue(provider => provider.Toolkit_RegPath, "Toolkit_RegPath");
            set => _userConfig.Toolkit_RegPath = value;
        }

        /// <inheritdoc />
        public string Toolkit_RegPathNoAdminRights
        {
            get => GetValue(provider => provider.Toolkit_RegPathNoAdminRights, "Toolkit_RegPathNoAdminRights");
            set => _userConfig.Toolkit_RegPathNoAdminRights = value;
        }

        /// <inheritdoc />
        public bool Toolkit_RequireAdmin
        {
            get => GetValue(provider => provider.Toolkit_RequireAdmin, "Toolkit_RequireAdmin");
            set => _userConfig.Toolkit_RequireAdmin = value;
        }

        /// <inheritdoc />
        public string Toolkit_TempPath
        {
            get => GetValue(provider => provider.Toolkit_TempPath, "Toolkit_TempPath");
            set => _userConfig.Toolkit_TempPath = value;
        }

        /// <inheritdoc />
        public string Toolkit_TempPathNoAdminRights
        {
            get => GetValue(provider => provider.Toolkit_TempPathNoAdminRights, "Toolkit_TempPathNoAdminRights");
            set => _userConfig.Toolkit_TempPathNoAdminRights = value;
        }

        /// <inheritdoc />
        public bool Toolkit_UseRobocopy
        {
            get => GetValue(provider => provider.Toolkit_UseRobocopy, "Toolkit_UseRobocopy");
            set => _userConfig.Toolkit_UseRobocopy = value;
        }

        /// <inheritdoc />
        public bool Toolkit_OobeDetection
        {
            get => GetValue(provider => provider.Toolkit_OobeDetection, "Toolkit_OobeDetection");
            set => _userConfig.Toolkit_OobeDetection = value;
        }

        /// <inheritdoc />
        public bool Toolkit_SessionDetection
        {
            get => GetValue(provider => provider.Toolkit_SessionDetection, "Toolkit_SessionDetection");
            set => _userConfig.Toolkit_SessionDetection = value;
        }

        /// <inheritdoc />
        public string MSI_InstallParams
        {
            get => GetValue(provider => provider.MSI_InstallParams, "MSI_InstallParams");
            set => _userConfig.MSI_InstallParams = value;
        }

        /// <inheritdoc />
        public string MSI_LoggingOptions
        {
            get => GetValue(provider => provider.MSI_LoggingOptions, "MSI_LoggingOptions");
            set => _userConfig.MSI_LoggingOptions = value;
        }

        /// <inheritdoc />
        public string MSI_LogPath
        {
            get => GetValue(provider => provider.MSI_LogPath, "MSI_LogPath");
            set => _userConfig.MSI_LogPath = value;
        }

        /// <inheritdoc />
        public string MSI_LogPathNoAdminRights
        {
            get => GetValue(provider => provider.MSI_LogPathNoAdminRights, "MSI_LogPathNoAdminRights");
            set => _userConfig.MSI_LogPathNoAdminRights = value;
        }

        /// <inheritdoc />
        public int MSI_MutexWaitTime
        {
            // If MSI_MutexWaitTime is missing from both layers the result is 0, because int
            // options fall back to default(int).
            get => GetValue(provider => provider.MSI_MutexWaitTime, "MSI_MutexWaitTime");
            set => _userConfig.MSI_MutexWaitTime = value;
        }

        /// <inheritdoc />
        public string MSI_SilentParams
        {
            get => GetValue(provider => provider.MSI_SilentParams, "MSI_SilentParams");
            set => _userConfig.MSI_SilentParams = value;
        }

        /// <inheritdoc />
        public string MSI_UninstallParams
        {
            get => GetValue(provider => provider.MSI_UninstallParams, "MSI_UninstallParams");
            set => _userConfig.MSI_UninstallParams = value;
        }

        /// <inheritdoc />
        public bool ShowBalloonNotifications
        {
            get => GetValue(provider => provider.ShowBalloonNotifications, "ShowBalloonNotifications");
            set => _userConfig.ShowBalloonNotifications = value;
        }

        /// <inheritdoc />
        public int InstallationDefer_ExitCode
        {
            // Each property is resolved on its own, so one option may come from the user layer and
            // the next from the module layer. The effective configuration can mix both layers
            // option by option.
            get => GetValue(provider => provider.InstallationDefer_ExitCode, "InstallationDefer_ExitCode");
            set => _userConfig.InstallationDefer_ExitCode = value;
        }

        /// <inheritdoc />
        public int InstallationPrompt_PersistInterval
        {
            get => GetValue(provider => provider.InstallationPrompt_PersistInterval, "InstallationPrompt_PersistInterval");
            set => _userConfig.InstallationPrompt_PersistInterval = value;
        }

        /// <inheritdoc />
        public int InstallationPromptToSave_Timeout
        {
            get => GetValue(provider => provider.InstallationPromptToSave_Timeout, "InstallationPromptToSave_Timeout");
            set => _userConfig.InstallationPromptToSave_Timeout = value;
        }

        /// <inheritdoc />
        public int InstallationRestartPrompt_PersistInterval
        {
            get => GetValue(provider => provider.InstallationRestartPrompt_PersistInterval, "InstallationRestartPrompt_PersistInterval");
            set => _userConfig.InstallationRestartPrompt_PersistInterval = value;
        }

        /// <inheritdoc />
        public int InstallationUI_ExitCode
        {
            get => GetValue(provider => provider.InstallationUI_ExitCode, "InstallationUI_ExitCode");
            set => _userConfig.InstallationUI_ExitCode = value;
        }

        /// <inheritdoc />
        public string InstallationUI_LanguageOverride
        {
            get => GetValue(provider => provider.InstallationUI_LanguageOverride, "InstallationUI_LanguageOverride");
            set => _userConfig.InstallationUI_LanguageOverride = value;
        }

        /// <inheritdoc />
        public int InstallationUI_Timeout
        {
            get => GetValue(provider => provider.InstallationUI_Timeout, "InstallationUI_Timeout");
            set => _userConfig.InstallationUI_Timeout = value;
        }

        /// <inheritdoc />
        public bool InstallationWelcomePrompt_DynamicRunningProcessEvaluation
        {
            get => GetValue(provider => provider.InstallationWelcomePrompt_DynamicRunningProcessEvaluation, "InstallationWelcomePrompt_DynamicRunningProcessEvaluation");
            set => _userConfig.InstallationWelcomePrompt_DynamicRunningProcessEvaluation = value;
        }

        /// <inheritdoc />
        public int InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval
        {
            get => GetValue(provider => provider.InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval, "InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval");
            set => _userConfig.InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval = value;
        }

        /// <inheritdoc />
        public string UI_BalloonTitle
        {
            get => GetValue(provider => provider.UI_BalloonTitle, "UI_BalloonTitle");
            set => _userConfig.UI_BalloonTitle = value;
        }

        /// <inheritdoc />
        public string UI_DialogStyle
        {
            get => GetValue(provider => provider.UI_DialogStyle, "UI_DialogStyle");
            set => _userConfig.UI_DialogStyle = value;
        }

        /// <inheritdoc />
        public string UI_FluentAccentColor
        {
            get => GetValue(provider => provider.UI_FluentAccentColor, "UI_FluentAccentColor");
            set => _userConfig.UI_FluentAccentColor = value;
        }

        /// <inheritdoc />
        public string UI_FluentAccentColorDark
        {
            get => GetValue(provider => provider.UI_FluentAccentColorDark, "UI_FluentAccentColorDark");
            set => _userConfig.UI_FluentAccentColorDark = value;
        }

        /// <inheritdoc />
        public bool IsToolkitOptionPresent(string option)
        {
            // Presence is the union of both layers: an option defined only in the module layer
            // still counts as present.
            return _userConfig.IsToolkitOptionPresent(option) || _moduleConfig.IsToolkitOptionPresent(option);
        }

        /// <inheritdoc />
        public bool IsToolkit_MSIOptionsEnabled(string option)
        {
            // This method and the three below ignore which option group their name suggests and
            // all return the combined presence check. Here "enabled" means only "present in some
            // layer".
            return IsToolkitOptionPresent(option);
        }

        /// <inheritdoc />
        public bool IsToolkit_OptionsEnabled(string option)
        {
            return IsToolkitOptionPresent(option);
        }

        /// <inheritdoc />
        public bool IsToolkit_Toast_OptionsEnabled(string option)
        {
            return IsToolkitOptionPresent(option);
        }

        /// <inheritdoc />
        public bool IsToolkit_UIOptionsEnabled(string option)
        {
            return IsToolkitOptionPresent(option);
        }

        /// <inheritdoc />
        public void RemoveConfigOption(string option)
        {
            // Only the user entry is removed. If the module layer also has the option, later reads
            // through GetValue return the module value instead of the default.
            _userConfig.RemoveConfigOption(option);
        }

        /// <inheritdoc />
        public void Save(string targetDirPath, bool saveAsTemplate)
        {
            // ConsolidateWith runs on the user layer before it is written, so the saved output
            // reflects the user layer after that call with the module layer. Swapping the two
            // calls would save the user layer before consolidation.
            _userConfig.ConsolidateWith(_moduleConfig);
            _userConfig.Save(targetDirPath, saveAsTemplate);
        }

        /// <summary>
        /// Chooses the value for <paramref name="optionName"/> preferring the user config and
        /// falling back to the module config.
        /// </summary>
        private T GetValue<T>(Func<AdtConfig, T> provider, string optionName)
        {
            // The user layer wins whenever it reports the option present, even if its value is the
            // type default. For example, an explicit false in the user layer hides true in the
            // module layer.
            if (_userConfig.IsToolkitOptionPresent(optionName)) {
                return provider(_userConfig);
            } else if (_moduleConfig.IsToolkitOptionPresent(optionName)) {
                // Reached only when the user layer lacks the option. The same provider lambda is
                // applied to the module instance, so each property reads the same member from
                // whichever layer is chosen.
                return provider(_moduleConfig);
            } else {
                // Neither layer has the option, so this returns null for string properties, false
                // for bool and 0 for int. The null-forgiving operator only silences the nullable
                // warning; it does not stop null from reaching callers of string properties.
                return default!;
            }
        }
    }
}
