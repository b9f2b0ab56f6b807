/*
 * Edits a project's deployment toolkit configuration through bindable properties that a settings
 * page can show. DoRead copies values from project.Config into the properties and builds the
 * language list, DoWrite copies them back, and DoReset returns them to defaults. Process passes
 * every action except ReadScript to the base view model. Shared settings are handled first, then
 * one block for the V3 config interface and one for the V4 interface loads the fields only that
 * version has and blanks the other version's. Each value has a matching Enabled flag read from the
 * config, and relay commands change single properties through file, color and log-path dialogs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.AppDeployToolkit.V4;
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using MasterWrapper.UI.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace MasterWrapper.UI.Config;

internal partial class ConfigPageViewModel : AbstractAppDeployToolkitViewModel
{
	/// <summary>
	/// Fixed language choices for V3 projects. The key is the code written to
	/// InstallationUI_LanguageOverride and the value is its label. The empty key labelled None
	/// stands for no override, and this list is used as-is with no folder scan.
	/// </summary>
	private static readonly List<KeyValuePair<string, string>> V3LanguagesValues =
	[
		new(string.Empty, "None"),
		new("AR", "Arabic"),
		new("ZH-Hans", "Chinese (Simplified)"),
		new("ZH-Hant", "Chinese (Traditional)"),
		new("CZ", "Czech"),
		new("DA", "Danish"),
		new("NL", "Dutch"),
		new("EN", "English"),
		new("FI", "Finnish"),
		new("FR", "French"),
		new("DE", "German"),
		new("HE", "Hebrew"),
		new("HU", "Hungarian"),
		new("IT", "Italian"),
		new("JA", "Japanese"),
		new("KO", "Korean"),
		new("NB", "Norwegian (Bokmål)"),
		new("PL", "Polish"),
		new("PT-BR", "Portuguese (Brazil)"),
		new("PT", "Portuguese (Portugal)"),
		new("RU", "Russian"),
		new("SK", "Slovak"),
		new("ES", "Spanish"),
		new("SV", "Swedish"),
	];

	/// <summary>
	/// Labels for language codes found on disk in V4 projects. Lookup ignores case, so a folder
	/// named "de" or "DE" both map to German. Several codes share one label, such as zh-CN and
	/// ZH-Hans, so the built list can show two entries with the same text. Codes missing here are
	/// shown by their own name.
	/// </summary>
	private static readonly Dictionary<string, string> V4LanguageDisplayNames = new(StringComparer.OrdinalIgnoreCase)
	{
		[string.Empty] = "None",
		["AR"] = "Arabic",
		["BG"] = "Bulgarian",
		["zh-CN"] = "Chinese (Simplified)",
		["ZH-Hans"] = "Chinese (Simplified)",
		["zh-HK"] = "Chinese (Traditional)",
		["ZH-Hant"] = "Chinese (Traditional)",
		["CS"] = "Czech",
		["CZ"] = "Czech",
		["DA"] = "Danish",
		["NL"] = "Dutch",
		["EN"] = "English",
		["FI"] = "Finnish",
		["FR"] = "French",
		["DE"] = "German",
		["EL"] = "Greek",
		["HE"] = "Hebrew",
		["HU"] = "Hungarian",
		["IT"] = "Italian",
		["JA"] = "Japanese",
		["KO"] = "Korean",
		["LV"] = "Latvian",
		["NB"] = "Norwegian (Bokmål)",
		["PL"] = "Polish",
		["PT-BR"] = "Portuguese (Brazil)",
		["PT"] = "Portuguese (Portugal)",
		["RU"] = "Russian",
		["SK"] = "Slovak",
		["ES"] = "Spanish",
		["SV"] = "Swedish",
		["tr"] = "Turkish",
	};

	/// <summary>
	/// Choices for the V4 dialog style, handed out through DialogStyles.
	/// </summary>
	private static readonly ImmutableList<string> DialogStylesValues = ["Fluent", "Classic"];
	/// <summary>
	/// Choices for the log style, handed out through LogStyles.
	/// </summary>
	private static readonly ImmutableList<string> LogStylesValues = ["CMTrace", "Legacy"];

	/// <summary>
	/// Set by the constructor and used by every command to show file pickers and dialogs.
	/// </summary>
	private readonly IDialogManager _dialogManager;

	/// <summary>
	/// Each [ObservableProperty] field makes the toolkit generate a public property without the
	/// leading underscore and with the first letter upper-cased, so _branding_PathToBanner becomes
	/// Branding_PathToBanner. This class sets only the generated properties, which is what raises
	/// change notification.
	/// </summary>
	[ObservableProperty] private string _branding_PathToBanner;
	[ObservableProperty] private string _branding_BannerHeader;
	[ObservableProperty] private string _branding_BannerDescription;
	[ObservableProperty] private string _branding_PathToLogo;
	[ObservableProperty] private string _branding_PathToLogoDark;
	[ObservableProperty] private string _branding_PathToTaskBarIcon;
	[ObservableProperty] private string _branding_PathToToastLogo;
	[ObservableProperty] private bool _toolkit_RequireAdmin;
	[ObservableProperty] private string _toolkit_TempPath;
	[ObservableProperty] private string _toolkit_RegPath;
	[ObservableProperty] private string _toolkit_TempPathNoAdminRights;
	[ObservableProperty] private string _toolkit_RegPathNoAdminRights;
	[ObservableProperty] private string _toolkit_CachePath;
	[ObservableProperty] private bool _toolkit_UseRobocopy;
	[ObservableProperty] private string _toolkit_LogPath;
	[ObservableProperty] private string _toolkit_LogPathNoAdminRights;
	[ObservableProperty] private bool _toolkit_CompressLogs;
	[ObservableProperty] private string _toolkit_CompanyName;
	[ObservableProperty] private string _toolkit_LogStyle;
	[ObservableProperty] private bool _toolkit_LogDebugMessage;
	[ObservableProperty] private int _toolkit_LogMaxSize;
	[ObservableProperty] private bool _toolkit_LogWriteToHost;
	[ObservableProperty] private bool _toolkit_LogAppend;
	[ObservableProperty] private int _toolkit_LogMaxHistory;
	[ObservableProperty] private string _msi_LoggingOptions;
	[ObservableProperty] private string _msi_LogPath;
	[ObservableProperty] private string _msi_LogPathNoAdminRights;
	[ObservableProperty] private string _msi_InstallParams;
	[ObservableProperty] private string _msi_SilentParams;
	[ObservableProperty] private string _msi_UninstallParams;
	[ObservableProperty] private int _msi_MutexWaitTime;
	[ObservableProperty] private string _installationUI_LanguageOverride;
	[ObservableProperty] private bool _showBalloonNotifications;
	/// <summary>
	/// Help text for the timeout field. DoRead picks the V3 or V4 wording because the stated
	/// default differs between the two.
	/// </summary>
	[ObservableProperty] private string _installationUI_TimeoutDescription;
	[ObservableProperty] private int _installationUI_Timeout;
	[ObservableProperty] private int _installationUI_ExitCode;
	[ObservableProperty] private int _installationDefer_ExitCode;
	[ObservableProperty] private int _installationPrompt_PersistInterval;
	[ObservableProperty] private int _installationRestartPrompt_PersistInterval;
	[ObservableProperty] private int _installationPromptToSave_Timeout;
	[ObservableProperty] private bool _installationWelcomePrompt_DynamicRunningProcessEvaluation;
	[ObservableProperty] private int _installationWelcomePrompt_DynamicRunningProcessEvaluationInterval;
	[ObservableProperty] private bool _toast_Disable;
	[ObservableProperty] private string _toast_AppName;
	/// <summary>
	/// The ...Enabled flags from here on hold whether the config reports the matching option as
	/// enabled. DoRead fills them and DoReset sets them to false, while DoWrite never writes them
	/// back.
	/// </summary>
	[ObservableProperty] private bool _branding_PathToLogoDarkEnabled;
	[ObservableProperty] private bool _branding_PathToTaskBarIconEnabled;
	[ObservableProperty] private bool _toolkit_RequireAdminEnabled;
	[ObservableProperty] private bool _toolkit_TempPathEnabled;
	[ObservableProperty] private bool _toolkit_RegPathEnabled;
	[ObservableProperty] private bool _toolkit_LogPathEnabled;
	[ObservableProperty] private bool _toolkit_TempPathNoAdminRightsEnabled;
	[ObservableProperty] private bool _toolkit_RegPathNoAdminRightsEnabled;
	[ObservableProperty] private bool _toolkit_CachePathEnabled;
	[ObservableProperty] private bool _toolkit_UseRobocopyEnabled;
	[ObservableProperty] private bool _toolkit_LogPathNoAdminRightsEnabled;
	[ObservableProperty] private bool _toolkit_CompressLogsEnabled;
	[ObservableProperty] private bool _toolkit_CompanyNameEnabled;
	[ObservableProperty] private bool _toolkit_LogStyleEnabled;
	[ObservableProperty] private bool _toolkit_LogDebugMessageEnabled;
	[ObservableProperty] private bool _toolkit_LogMaxSizeEnabled;
	[ObservableProperty] private bool _toolkit_LogWriteToHostEnabled;
	[ObservableProperty] private bool _toolkit_LogAppendEnabled;
	[ObservableProperty] private bool _toolkit_LogMaxHistoryEnabled;
	/// <summary>
	/// OOBE and session detection exist only in V4 configs, and the V3 block in DoRead clears them.
	/// </summary>
	[ObservableProperty] private bool _toolkit_OobeDetection;
	[ObservableProperty] private bool _toolkit_SessionDetection;
	[ObservableProperty] private bool _toolkit_OobeDetectionEnabled;
	[ObservableProperty] private bool _toolkit_SessionDetectionEnabled;
	[ObservableProperty] private bool _msi_LoggingOptionsEnabled;
	[ObservableProperty] private bool _msi_LogPathEnabled;
	[ObservableProperty] private bool _msi_LogPathNoAdminRightsEnabled;
	[ObservableProperty] private bool _msi_InstallParamsEnabled;
	[ObservableProperty] private bool _msi_SilentParamsEnabled;
	[ObservableProperty] private bool _msi_UninstallParamsEnabled;
	[ObservableProperty] private bool _msi_MutexWaitTimeEnabled;
	[ObservableProperty] private bool _installationUI_LanguageOverrideEnabled;
	[ObservableProperty] private bool _showBalloonNotificationsEnabled;
	[ObservableProperty] private bool _installationUI_TimeoutEnabled;
	[ObservableProperty] private bool _installationUI_ExitCodeEnabled;
	[ObservableProperty] private bool _installationDefer_ExitCodeEnabled;
	[ObservableProperty] private bool _installationPrompt_PersistIntervalEnabled;
	[ObservableProperty] private bool _installationRestartPrompt_PersistIntervalEnabled;
	[ObservableProperty] private bool _installationPromptToSave_TimeoutEnabled;
	[ObservableProperty] private bool _installationWelcomePrompt_DynamicRunningProcessEvaluationEnabled;
	[ObservableProperty] private bool _installationWelcomePrompt_DynamicRunningProcessEvaluationIntervalEnabled;
	[ObservableProperty] private bool _toast_DisableEnabled;
	[ObservableProperty] private bool _toast_AppNameEnabled;
	/// <summary>
	/// The Ui_ settings are also read only from V4 configs.
	/// </summary>
	[ObservableProperty] private string _ui_BalloonTitle;
	[ObservableProperty] private bool _ui_BalloonTitleEnabled;
	[ObservableProperty] private string _ui_DialogStyle;
	[ObservableProperty] private bool _ui_DialogStyleEnabled;
	[ObservableProperty] private string _ui_FluentAccentColor;
	[ObservableProperty] private bool _ui_FluentAccentColorEnabled;
	/// <summary>
	/// True when Ui_FluentAccentColor is null or empty. It is kept current by
	/// OnUi_FluentAccentColorChanged and is also set directly in DoRead.
	/// </summary>
	[ObservableProperty] private bool _is_UI_FluentAccentColorEmpty;
	[ObservableProperty] private string _ui_FluentAccentColorDark;
	[ObservableProperty] private bool _ui_FluentAccentColorDarkEnabled;
	[ObservableProperty] private bool _is_UI_FluentAccentColorDarkEmpty;
	/// <summary>
	/// Language choices bound to the override selector: either the fixed V3 list or a list built
	/// from the V4 strings folders. DoReset sets it to null.
	/// </summary>
	[ObservableProperty] private List<KeyValuePair<string, string>> _languages;

	/// <summary>
	/// Only stores the dialog manager, so every property keeps its default until DoRead runs.
	/// </summary>
	public ConfigPageViewModel(IDialogManager dialogManager)
	{
		_dialogManager = dialogManager;
	}

	/// <summary>
	/// Returns the static immutable list, so every instance hands out the same choices.
	/// </summary>
	public ImmutableList<string> LogStyles => LogStylesValues;

	public ImmutableList<string> DialogStyles => DialogStylesValues;

	/// <summary>
	/// Passes every action except ReadScript on to the base processing.
	/// </summary>
	public override void Process(ProjectActionProcessorArgs args)
	{
		// Returning here means no base processing happens at all for ReadScript.
		if (args.Action == ProjectAction.ReadScript)
		{
			return;
		}

		base.Process(args);
	}

	/// <summary>
	/// Loads all values from project.Config in a fixed order: shared fields, then the language
	/// list, then the Enabled flags, then the version-specific blocks. Because those blocks run
	/// last, their descriptions and cleared fields are the final state after a read.
	/// </summary>
	protected override void DoRead(SelraTix.AppDeployToolkit.AppDeployToolkitProject project, ProjectAction projectAction)
	{
		// Only the banner and logo paths are shared across versions. The dark logo, taskbar icon
		// and toast logo are set in the version blocks below.
		Branding_PathToBanner = project.Config.Assets_Banner;
		Branding_PathToLogo = project.Config.Assets_Logo;

		Toolkit_RequireAdmin = project.Config.Toolkit_RequireAdmin;
		Toolkit_TempPath = project.Config.Toolkit_TempPath;
		Toolkit_RegPath = project.Config.Toolkit_RegPath;
		Toolkit_LogPath = project.Config.Toolkit_LogPath;
		Toolkit_RegPathNoAdminRights = project.Config.Toolkit_RegPathNoAdminRights;
		Toolkit_TempPathNoAdminRights = project.Config.Toolkit_TempPathNoAdminRights;
		Toolkit_LogPathNoAdminRights = project.Config.Toolkit_LogPathNoAdminRights;
		Toolkit_CompressLogs = project.Config.Toolkit_CompressLogs;
		Toolkit_LogStyle = project.Config.Toolkit_LogStyle;
		Toolkit_LogDebugMessage = project.Config.Toolkit_LogDebugMessage;
		Toolkit_LogMaxSize = project.Config.Toolkit_LogMaxSize;
		Toolkit_LogWriteToHost = project.Config.Toolkit_LogWriteToHost;
		Toolkit_LogAppend = project.Config.Toolkit_LogAppend;
		Toolkit_LogMaxHistory = project.Config.Toolkit_LogMaxHistory;
		Toolkit_UseRobocopy = project.Config.Toolkit_UseRobocopy;
		Toolkit_CachePath = project.Config.Toolkit_CachePath;

		// The MSI settings are shared by both versions. DoWrite applies a null rule to the two MSI
		// log paths.
		Msi_LoggingOptions = project.Config.MSI_LoggingOptions;
		Msi_LogPath = project.Config.MSI_LogPath;
		Msi_LogPathNoAdminRights = project.Config.MSI_LogPathNoAdminRights;
		Msi_InstallParams = project.Config.MSI_InstallParams;
		Msi_SilentParams = project.Config.MSI_SilentParams;
		Msi_UninstallParams = project.Config.MSI_UninstallParams;
		Msi_MutexWaitTime = project.Config.MSI_MutexWaitTime;

		// V4 projects build the language list from folders on disk instead of using the fixed
		// table.
		if (IsV4Project)
		{
			// Two places are scanned: a strings folder at the project root and one inside the
			// PSAppDeployToolkit subfolder. Either one may be missing.
			var stringsRootPath = Path.Join(project.Path, "strings");
			var stringsToolkitPath = Path.Join(project.Path, "PSAppDeployToolkit", "strings");

			// The empty code (None) and EN are always offered, even when neither folder exists.
			IEnumerable<string> languageCodes = [string.Empty, "EN"];

			// Each subfolder name is taken as a language code.
			if (Directory.Exists(stringsRootPath))
			{
				var languageDirs = Directory.EnumerateDirectories(stringsRootPath).Select(Path.GetFileName);
				languageCodes = languageCodes.Concat(languageDirs);
			}

			if (Directory.Exists(stringsToolkitPath))
			{
				var languageDirs = Directory.EnumerateDirectories(stringsToolkitPath).Select(Path.GetFileName);
				languageCodes = languageCodes.Concat(languageDirs);
			}

			// Duplicates are removed by exact string match, then each code gets a label. The list
			// is ordered with None first and the rest by label. For example, the codes "", "EN",
			// "de", "de" and "xx" become None, English, German and xx, where "xx" keeps its code
			// as its label.
			Languages = [.. languageCodes
				.Distinct() // this will remove multiple "en" folders
				.Select(code =>
				{
					// map through the dictionary, fallback to the code itself
					var displayName = V4LanguageDisplayNames.TryGetValue(code, out var name) ? name : code;
					return new KeyValuePair<string, string>(code, displayName);
				})
				.OrderBy(kvp => kvp.Value == "None" ? 0 : 1)
				.ThenBy(kvp => kvp.Value)];

			// A null override is read as the empty code so it matches the None entry. DoWrite
			// turns the empty code back into null for V4.
			InstallationUI_LanguageOverride = project.Config.InstallationUI_LanguageOverride ?? string.Empty;
		}
		else
		{
			// V3 projects always use the fixed table, and the override is read without any null
			// conversion.
			Languages = V3LanguagesValues;

			InstallationUI_LanguageOverride = project.Config.InstallationUI_LanguageOverride;
		}

		ShowBalloonNotifications = project.Config.ShowBalloonNotifications;
		InstallationUI_Timeout = project.Config.InstallationUI_Timeout;
		InstallationUI_ExitCode = project.Config.InstallationUI_ExitCode;
		InstallationDefer_ExitCode = project.Config.InstallationDefer_ExitCode;
		InstallationPrompt_PersistInterval = project.Config.InstallationPrompt_PersistInterval;
		InstallationRestartPrompt_PersistInterval = project.Config.InstallationRestartPrompt_PersistInterval;
		InstallationPromptToSave_Timeout = project.Config.InstallationPromptToSave_Timeout;
		InstallationWelcomePrompt_DynamicRunningProcessEvaluation = project.Config.InstallationWelcomePrompt_DynamicRunningProcessEvaluation;
		InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval = project.Config.InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval;

		// Literal keys are used where the config key differs from the view-model property name,
		// because nameof(Branding_PathToLogoDark) would give the wrong key.
		Branding_PathToLogoDarkEnabled = project.Config.IsToolkit_OptionsEnabled("Assets_LogoDark");
		Branding_PathToTaskBarIconEnabled = project.Config.IsToolkit_OptionsEnabled("Assets_TaskBarIcon");
		// nameof is used where the property name equals the config key, such as
		// "Toolkit_TempPath". Renaming one of these properties changes the key that is looked up.
		Toolkit_RequireAdminEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_RequireAdmin));
		Toolkit_TempPathEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_TempPath));
		Toolkit_RegPathEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_RegPath));
		Toolkit_LogPathEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_LogPath));
		Toolkit_TempPathNoAdminRightsEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_TempPathNoAdminRights));
		Toolkit_RegPathNoAdminRightsEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_RegPathNoAdminRights));
		Toolkit_LogPathNoAdminRightsEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_LogPathNoAdminRights));
		Toolkit_CompressLogsEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_CompressLogs));
		Toolkit_LogStyleEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_LogStyle));
		Toolkit_LogDebugMessageEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_LogDebugMessage));
		Toolkit_LogMaxSizeEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_LogMaxSize));
		Toolkit_LogWriteToHostEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_LogWriteToHost));
		Toolkit_LogAppendEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_LogAppend));
		Toolkit_LogMaxHistoryEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_LogMaxHistory));
		Toolkit_UseRobocopyEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_UseRobocopy));
		Toolkit_CachePathEnabled = project.Config.IsToolkit_OptionsEnabled(nameof(Toolkit_CachePath));
		// MSI keys are literals because the properties are spelled Msi_ while the config keys are
		// MSI_. These go through the separate MSI lookup.
		Msi_LoggingOptionsEnabled = project.Config.IsToolkit_MSIOptionsEnabled("MSI_LoggingOptions");
		Msi_LogPathEnabled = project.Config.IsToolkit_MSIOptionsEnabled("MSI_LogPath");
		Msi_LogPathNoAdminRightsEnabled = project.Config.IsToolkit_MSIOptionsEnabled("MSI_LogPathNoAdminRights");
		Msi_InstallParamsEnabled = project.Config.IsToolkit_MSIOptionsEnabled("MSI_InstallParams");
		Msi_SilentParamsEnabled = project.Config.IsToolkit_MSIOptionsEnabled("MSI_SilentParams");
		Msi_UninstallParamsEnabled = project.Config.IsToolkit_MSIOptionsEnabled("MSI_UninstallParams");
		Msi_MutexWaitTimeEnabled = project.Config.IsToolkit_MSIOptionsEnabled("MSI_MutexWaitTime");
		// Installation UI flags use the UI lookup, with the property names as keys.
		InstallationUI_LanguageOverrideEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(InstallationUI_LanguageOverride));
		ShowBalloonNotificationsEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(ShowBalloonNotifications));
		InstallationUI_TimeoutEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(InstallationUI_Timeout));
		InstallationUI_ExitCodeEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(InstallationUI_ExitCode));
		InstallationDefer_ExitCodeEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(InstallationDefer_ExitCode));
		InstallationPrompt_PersistIntervalEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(InstallationPrompt_PersistInterval));
		InstallationRestartPrompt_PersistIntervalEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(InstallationRestartPrompt_PersistInterval));
		InstallationPromptToSave_TimeoutEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(InstallationPromptToSave_Timeout));
		InstallationWelcomePrompt_DynamicRunningProcessEvaluationEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(InstallationWelcomePrompt_DynamicRunningProcessEvaluation));
		InstallationWelcomePrompt_DynamicRunningProcessEvaluationIntervalEnabled = project.Config.IsToolkit_UIOptionsEnabled(nameof(InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval));

		// V3-only values: the toast settings and toast logo load here, and the V3 banner text and
		// timeout description are chosen. Everything that exists only in V4 is set to null, false
		// or disabled, so values from an earlier loaded V4 project do not stay in the properties.
		if (project.Config is SelraTix.AppDeployToolkit.V3.IAdtConfig adt)
		{
			Branding_BannerDescription = "Image that is displayed in PSADT windows. Recommended size: 900 x 125.";
			Branding_BannerHeader = "Banner";

			Branding_PathToToastLogo = adt.Assets_Toast;

			Toast_Disable = adt.Toast_Disable;
			Toast_AppName = adt.Toast_AppName;

			InstallationUI_TimeoutDescription = "Time in seconds to automatically timeout installation dialogs. Default is 1 hour and 55 minutes so that dialogs timeout before SCCM times out.";

			// Toast flags come from their own toast lookup on the config.
			Toast_DisableEnabled = project.Config.IsToolkit_Toast_OptionsEnabled(nameof(Toast_Disable));
			Toast_AppNameEnabled = project.Config.IsToolkit_Toast_OptionsEnabled(nameof(Toast_AppName));

			Branding_PathToLogoDark = null;
			Branding_PathToTaskBarIcon = null;
			Toolkit_OobeDetection = false;
			Toolkit_CompanyName = null;
			Toolkit_SessionDetection = false;
			Ui_BalloonTitle = null;
			Ui_DialogStyle = null;
			Ui_FluentAccentColor = null;
			Ui_FluentAccentColorDark = null;
			Toolkit_OobeDetectionEnabled = false;
			Toolkit_SessionDetectionEnabled = false;
			Toolkit_CompanyNameEnabled = false;
			Ui_BalloonTitleEnabled = false;
			Ui_DialogStyleEnabled = false;
			Ui_FluentAccentColorEnabled = false;
			Ui_FluentAccentColorDarkEnabled = false;
		}

		// V4-only values, matched through the IAdtConfig interface imported from the V4 namespace.
		// This block runs after the V3 one, so if a config matched both, these assignments would
		// be the final ones. If a config matches neither, both blocks are skipped and the
		// version-specific properties keep their earlier values. Toast fields, which V4 lacks, are
		// cleared.
		if (project.Config is IAdtConfig adtv4)
		{
			Branding_PathToLogoDark = adtv4.Assets_LogoDark;
			Branding_PathToTaskBarIcon = adtv4.Assets_TaskBarIcon;

			Branding_BannerDescription = "Image that is displayed in classic PSADT windows. Recommended size: 900 x 125.";
			Branding_BannerHeader = "Banner (Classic)";

			InstallationUI_TimeoutDescription = "Time in seconds to automatically timeout installation dialogs. Default is 55 minutes so that dialogs timeout before Intune times out.";

			Toolkit_OobeDetection = adtv4.Toolkit_OobeDetection;
			Toolkit_CompanyName = adtv4.Toolkit_CompanyName;
			Toolkit_SessionDetection = adtv4.Toolkit_SessionDetection;
			Ui_BalloonTitle = adtv4.UI_BalloonTitle;
			Ui_DialogStyle = adtv4.UI_DialogStyle;
			Ui_FluentAccentColor = adtv4.UI_FluentAccentColor;
			Ui_FluentAccentColorDark = adtv4.UI_FluentAccentColorDark;

			// These flags are set directly as well as through the change handlers, because the
			// generated setter calls the handler only when the value actually changes.
			Is_UI_FluentAccentColorEmpty = string.IsNullOrEmpty(adtv4.UI_FluentAccentColor);
			Is_UI_FluentAccentColorDarkEmpty = string.IsNullOrEmpty(adtv4.UI_FluentAccentColorDark);

			Toolkit_OobeDetectionEnabled = adtv4.IsToolkit_OptionsEnabled(nameof(Toolkit_OobeDetection));
			Toolkit_CompanyNameEnabled = adtv4.IsToolkit_OptionsEnabled(nameof(Toolkit_CompanyName));
			Toolkit_SessionDetectionEnabled = adtv4.IsToolkit_OptionsEnabled(nameof(Toolkit_SessionDetection));
			// Literal keys again, since the UI_ config keys differ in case from the Ui_ property
			// names.
			Ui_BalloonTitleEnabled = adtv4.IsToolkit_OptionsEnabled("UI_BalloonTitle");
			Ui_DialogStyleEnabled = adtv4.IsToolkit_OptionsEnabled("UI_DialogStyle");
			Ui_FluentAccentColorEnabled = adtv4.IsToolkit_OptionsEnabled("UI_FluentAccentColor");
			Ui_FluentAccentColorDarkEnabled = adtv4.IsToolkit_OptionsEnabled("UI_FluentAccentColorDark");

			Branding_PathToToastLogo = null;
			Toast_Disable = false;
			Toast_AppName = null;
			Toast_DisableEnabled = false;
			Toast_AppNameEnabled = false;
		}
	}

	/// <summary>
	/// Copies the properties back into project.Config, mirroring DoRead. The Enabled flags and the
	/// language list are not written. Version-specific values are written only through the config
	/// interface that matches.
	/// </summary>
	protected override void DoWrite(SelraTix.AppDeployToolkit.AppDeployToolkitProject project)
	{
		project.Config.Assets_Banner = Branding_PathToBanner;
		project.Config.Assets_Logo = Branding_PathToLogo;

		project.Config.Toolkit_RequireAdmin = Toolkit_RequireAdmin;
		project.Config.Toolkit_TempPath = Toolkit_TempPath;
		project.Config.Toolkit_RegPath = Toolkit_RegPath;
		project.Config.Toolkit_LogPath = Toolkit_LogPath;
		project.Config.Toolkit_RegPathNoAdminRights = Toolkit_RegPathNoAdminRights;
		project.Config.Toolkit_TempPathNoAdminRights = Toolkit_TempPathNoAdminRights;
		project.Config.Toolkit_LogPathNoAdminRights = Toolkit_LogPathNoAdminRights;
		project.Config.Toolkit_CompressLogs = Toolkit_CompressLogs;
		project.Config.Toolkit_LogStyle = Toolkit_LogStyle;
		project.Config.Toolkit_LogDebugMessage = Toolkit_LogDebugMessage;
		project.Config.Toolkit_LogMaxSize = Toolkit_LogMaxSize;
		project.Config.Toolkit_LogWriteToHost = Toolkit_LogWriteToHost;
		project.Config.Toolkit_LogAppend = Toolkit_LogAppend;
		project.Config.Toolkit_LogMaxHistory = Toolkit_LogMaxHistory;
		project.Config.Toolkit_UseRobocopy = Toolkit_UseRobocopy;

		project.Config.Toolkit_CachePath = Toolkit_CachePath;

		project.Config.MSI_LoggingOptions = Msi_LoggingOptions;

		// When IsV414Project is true, an empty MSI log path is stored as null instead of an empty
		// string. Otherwise the value is written exactly as held.
		if (IsV414Project && Msi_LogPath.IsEmpty())
		{
			project.Config.MSI_LogPath = null;
		}
		else
		{
			project.Config.MSI_LogPath = Msi_LogPath;
		}

		// The same rule applies to the no-admin MSI log path.
		if (IsV414Project && Msi_LogPathNoAdminRights.IsEmpty())
		{
			project.Config.MSI_LogPathNoAdminRights = null;
		}
		else
		{
			project.Config.MSI_LogPathNoAdminRights = Msi_LogPathNoAdminRights;
		}

		project.Config.MSI_InstallParams = Msi_InstallParams;
		project.Config.MSI_SilentParams = Msi_SilentParams;
		project.Config.MSI_UninstallParams = Msi_UninstallParams;
		project.Config.MSI_MutexWaitTime = Msi_MutexWaitTime;

		// Convert empty strings to null for V4 projects (V4 uses null, V3 uses empty string)
		if (IsV4Project && InstallationUI_LanguageOverride.IsEmpty())
		{
			project.Config.InstallationUI_LanguageOverride = null;
		}
		else
		{
			project.Config.InstallationUI_LanguageOverride = InstallationUI_LanguageOverride;
		}

		project.Config.ShowBalloonNotifications = ShowBalloonNotifications;
		project.Config.InstallationUI_Timeout = InstallationUI_Timeout;
		project.Config.InstallationUI_ExitCode = InstallationUI_ExitCode;
		project.Config.InstallationDefer_ExitCode = InstallationDefer_ExitCode;
		project.Config.InstallationPrompt_PersistInterval = InstallationPrompt_PersistInterval;
		project.Config.InstallationRestartPrompt_PersistInterval = InstallationRestartPrompt_PersistInterval;
		project.Config.InstallationPromptToSave_Timeout = InstallationPromptToSave_Timeout;
		project.Config.InstallationWelcomePrompt_DynamicRunningProcessEvaluation = InstallationWelcomePrompt_DynamicRunningProcessEvaluation;
		project.Config.InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval = InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval;

		// Only V3 configs receive the toast settings and the toast logo path.
		if (project.Config is SelraTix.AppDeployToolkit.V3.IAdtConfig adt)
		{
			adt.Toast_Disable = Toast_Disable;
			adt.Toast_AppName = Toast_AppName;

			adt.Assets_Toast = Branding_PathToToastLogo;
		}

		// Only V4 configs receive the dark logo, taskbar icon, detection flags, company name and
		// UI settings.
		if (project.Config is IAdtConfig adtv4)
		{
			adtv4.Assets_LogoDark = Branding_PathToLogoDark;
			adtv4.Assets_TaskBarIcon = Branding_PathToTaskBarIcon;
			adtv4.Toolkit_OobeDetection = Toolkit_OobeDetection;
			adtv4.Toolkit_CompanyName = Toolkit_CompanyName;
			adtv4.Toolkit_SessionDetection = Toolkit_SessionDetection;
			adtv4.UI_DialogStyle = Ui_DialogStyle;
			adtv4.UI_FluentAccentColor = Ui_FluentAccentColor;
			adtv4.UI_FluentAccentColorDark = Ui_FluentAccentColorDark;
			adtv4.UI_BalloonTitle = Ui_BalloonTitle;
		}
	}

	/// <summary>
	/// Returns the properties to defaults: strings and the language list to null, numbers to 0 and
	/// flags to false. The banner header and description are cleared as well.
	/// </summary>
	protected override void DoReset()
	{
		Branding_BannerDescription = null;
		Branding_BannerHeader = null;
		Branding_PathToBanner = null;
		Branding_PathToLogo = null;
		Branding_PathToLogoDark = null;
		Branding_PathToTaskBarIcon = null;
		Branding_PathToToastLogo = null;

		// With Languages null, the language selector has no choices until DoRead builds a list
		// again.
		Languages = null;

		Toolkit_RequireAdmin = false;
		Toolkit_TempPath = null;
		Toolkit_RegPath = null;
		Toolkit_LogPath = null;
		Toolkit_TempPathNoAdminRights = null;
		Toolkit_LogPathNoAdminRights = null;
		Toolkit_CompanyName = null;
		Toolkit_CompressLogs = false;
		Toolkit_LogStyle = null;
		Toolkit_LogDebugMessage = false;
		Toolkit_LogMaxSize = 0;
		Toolkit_LogWriteToHost = false;

		Toolkit_OobeDetection = false;
		Toolkit_SessionDetection = false;

		Msi_LoggingOptions = null;
		Msi_LogPath = null;
		Msi_LogPathNoAdminRights = null;
		Msi_InstallParams = null;
		Msi_SilentParams = null;
		Msi_UninstallParams = null;
		Msi_MutexWaitTime = 0;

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

		Ui_DialogStyle = null;
		Ui_BalloonTitle = null;
		// Setting the accent colors to null also sets the matching empty flags to true through the
		// change handlers, unless the value was already null.
		Ui_FluentAccentColor = null;
		Ui_FluentAccentColorDark = null;

		Toast_Disable = false;
		Toast_AppName = null;

		Branding_PathToLogoDarkEnabled = false;
		Branding_PathToTaskBarIconEnabled = false;
		Toolkit_RequireAdminEnabled = false;
		Toolkit_TempPathEnabled = false;
		Toolkit_RegPathEnabled = false;
		Toolkit_LogPathEnabled = false;
		Toolkit_TempPathNoAdminRightsEnabled = false;
		Toolkit_RegPathNoAdminRightsEnabled = false;
		Toolkit_LogPathNoAdminRightsEnabled = false;
		Toolkit_CompressLogsEnabled = false;
		Toolkit_LogStyleEnabled = false;
		Toolkit_LogDebugMessageEnabled = false;
		Toolkit_LogMaxSizeEnabled = false;
		Toolkit_LogWriteToHostEnabled = false;
		Toolkit_LogAppendEnabled = false;
		Toolkit_LogMaxHistoryEnabled = false;
		Toolkit_UseRobocopyEnabled = false;
		Toolkit_CachePathEnabled = false;
		Msi_LoggingOptionsEnabled = false;
		Msi_LogPathEnabled = false;
		Msi_LogPathNoAdminRightsEnabled = false;
		Msi_InstallParamsEnabled = false;
		Msi_SilentParamsEnabled = false;
		Msi_UninstallParamsEnabled = false;
		Msi_MutexWaitTimeEnabled = false;
		InstallationUI_LanguageOverrideEnabled = false;
		ShowBalloonNotificationsEnabled = false;
		InstallationUI_TimeoutEnabled = false;
		InstallationUI_ExitCodeEnabled = false;
		InstallationDefer_ExitCodeEnabled = false;
		InstallationPrompt_PersistIntervalEnabled = false;
		InstallationRestartPrompt_PersistIntervalEnabled = false;
		InstallationPromptToSave_TimeoutEnabled = false;
		InstallationWelcomePrompt_DynamicRunningProcessEvaluationEnabled = false;
		InstallationWelcomePrompt_DynamicRunningProcessEvaluationIntervalEnabled = false;
		Toast_DisableEnabled = false;
		Toast_AppNameEnabled = false;
		Toolkit_OobeDetectionEnabled = false;
		Toolkit_SessionDetectionEnabled = false;
		Toolkit_CompanyNameEnabled = false;
		Ui_BalloonTitleEnabled = false;
		Ui_DialogStyleEnabled = false;
		Ui_FluentAccentColorEnabled = false;
		Ui_FluentAccentColorDarkEnabled = false;
	}

	/// <summary>
	/// The page is editable only when the project has a config, since every read and write above
	/// dereferences project.Config.
	/// </summary>
	protected override bool EvaluateIfEditable(SelraTix.AppDeployToolkit.AppDeployToolkitProject project)
	{
		return project.Config is not null;
	}

	/// <summary>
	/// Generated hook called after Ui_FluentAccentColor changes. It keeps the empty flag in step
	/// with the value, whether the change came from DoRead, the picker or the reset command.
	/// </summary>
	partial void OnUi_FluentAccentColorChanged(string value)
	{
		Is_UI_FluentAccentColorEmpty = string.IsNullOrEmpty(value);
	}

	/// <summary>
	/// Same handling for the dark accent color and its empty flag.
	/// </summary>
	partial void OnUi_FluentAccentColorDarkChanged(string value)
	{
		Is_UI_FluentAccentColorDarkEmpty = string.IsNullOrEmpty(value);
	}

	/// <summary>
	/// Lets the user pick a .png banner, and a null result leaves the current path unchanged. The
	/// toolkit exposes this method as SelectBannerCommand.
	/// </summary>
	[RelayCommand]
	private async Task SelectBanner()
	{
		var pickFileResult = await _dialogManager.PickFile([".png"]);

		if (pickFileResult is not null)
		{
			Branding_PathToBanner = pickFileResult.Path;
		}
	}

	/// <summary>
	/// Picks a .png or .ico logo. This command and SelectV4Logo both write Branding_PathToLogo, so
	/// either one updates the same shared logo path.
	/// </summary>
	[RelayCommand]
	private async Task SelectV3Logo()
	{
		var pickFileResult = await _dialogManager.PickFile([".png", ".ico"]);

		if (pickFileResult is not null)
		{
			Branding_PathToLogo = pickFileResult.Path;
		}
	}

	[RelayCommand]
	private async Task SelectV4Logo()
	{
		var pickFileResult = await _dialogManager.PickFile([".png", ".ico"]);

		if (pickFileResult is not null)
		{
			Branding_PathToLogo = pickFileResult.Path;
		}
	}

	/// <summary>
	/// Picks the dark logo. Only the V4 block of DoWrite stores it.
	/// </summary>
	[RelayCommand]
	private async Task SelectV4LogoDark()
	{
		var pickFileResult = await _dialogManager.PickFile([".png", ".ico"]);

		if (pickFileResult is not null)
		{
			Branding_PathToLogoDark = pickFileResult.Path;
		}
	}

	/// <summary>
	/// Picks the taskbar icon, which is written back only for V4 configs.
	/// </summary>
	[RelayCommand]
	private async Task SelectTaskBarIcon()
	{
		var pickFileResult = await _dialogManager.PickFile([".png", ".ico"]);

		if (pickFileResult is not null)
		{
			Branding_PathToTaskBarIcon = pickFileResult.Path;
		}
	}

	/// <summary>
	/// Picks a .png toast logo, which is written back only for V3 configs.
	/// </summary>
	[RelayCommand]
	private async Task SelectToastLogo()
	{
		var pickFileResult = await _dialogManager.PickFile([".png"]);

		if (pickFileResult is not null)
		{
			Branding_PathToToastLogo = pickFileResult.Path;
		}
	}

	/// <summary>
	/// Opens a color dialog seeded with the current hex string converted to a color.
	/// </summary>
	[RelayCommand]
	private async Task PickAccentColor()
	{
		var vm = new PickColorDialogViewModel(Ui_FluentAccentColor.HexColorToColor());

		// The chosen color is turned back into hex only when the dialog closes with the primary
		// button. Any other result keeps the old value.
		if (await _dialogManager.ShowDialogAsync(vm) is Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
		{
			Ui_FluentAccentColor = vm.Color.ColorToHexColor();
		}
	}

	/// <summary>
	/// Clears the accent color to an empty string, which the change handler turns into
	/// Is_UI_FluentAccentColorEmpty = true. DoWrite writes the empty string as it is.
	/// </summary>
	[RelayCommand]
	private void ResetFluentAccentColor()
	{
		Ui_FluentAccentColor = string.Empty;
	}

	/// <summary>
	/// Same flow as PickAccentColor, for the dark-theme color.
	/// </summary>
	[RelayCommand]
	private async Task PickAccentColorDark()
	{
		var vm = new PickColorDialogViewModel(Ui_FluentAccentColorDark.HexColorToColor());

		if (await _dialogManager.ShowDialogAsync(vm) is Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
		{
			Ui_FluentAccentColorDark = vm.Color.ColorToHexColor();
		}
	}

	/// <summary>
	/// Stores an empty string rather than null, matching ResetFluentAccentColor.
	/// </summary>
	[RelayCommand]
	private void ResetFluentAccentColorDark()
	{
		Ui_FluentAccentColorDark = string.Empty;
	}

	/// <summary>
	/// Edits Toolkit_LogPath in a dialog seeded with the current value.
	/// </summary>
	[RelayCommand]
	private async Task EditLogPath()
	{
		var vm = new EditLogPathDialogViewModel()
		{
			LogPath = Toolkit_LogPath,
		};

		// Only the primary button copies the edited path back. Closing the dialog any other way
		// discards the edit.
		if (await _dialogManager.ShowDialogAsync(vm) is Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
		{
			Toolkit_LogPath = vm.LogPath;
		}
	}
}
