/*
 * Wraps the toolkit's XML configuration file, which lives under a package source folder. Each
 * option of its Toolkit, MSI, UI and Toast sections becomes a typed property that reads and writes
 * an element's inner text in the loaded XmlDocument. The constructor loads the document and caches
 * the four section nodes once. Every property goes through its section's pair of private get/set
 * helpers, so edits stay in memory until Save writes them. Save also copies the logo, banner and
 * toast images to a target folder and can repoint the asset paths to those copies.
 */
using System.Text;
using System.Xml;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.V3;

public class AdtConfig : IAdtConfig
{
    /// <summary>
    /// Stays null when no configuration file exists at construction time; Save checks for that
    /// before writing.
    /// </summary>
    private readonly XmlDocument _xmlDocument;

    /// <summary>
    /// The Toolkit, MSI and Toast section nodes are used through null-conditional calls, so a
    /// missing section makes its getters return null and its setters do nothing.
    /// </summary>
    private readonly XmlNode? _toolkitOptions;
    private readonly XmlNode? _msiOptions;
    private readonly XmlNode _uiOptions;
    private readonly XmlNode? _toastOptions;

    /// <summary>
    /// The same relative layout is used for reading from the source folder and for writing under
    /// the target folder in Save.
    /// </summary>
    private static readonly string ConfigRelativePath = Path.Combine("AppDeployToolkit", "AppDeployToolkitConfig.xml");
    private static readonly string LogoRelativePath = Path.Combine("AppDeployToolkit", "AppDeployToolkitLogo.ico");
    private static readonly string BannerRelativePath = Path.Combine("AppDeployToolkit", "AppDeployToolkitBanner.png");
    private static readonly string ToastLogoRelativePath = Path.Combine("AppDeployToolkit", "AppDeployToolkitLogo.png");


    /// <summary>
    /// The XML is loaded only if it exists under sourcePath, but the three asset paths are set in
    /// every case, pointing into the source folder whether or not those image files exist.
    /// </summary>
    public AdtConfig(string sourcePath)
    {
        var adtConfigPath = Path.Combine(sourcePath, ConfigRelativePath);
        if (File.Exists(adtConfigPath))
        {
            _xmlDocument = new XmlDocument();
            _xmlDocument.Load(adtConfigPath);
            // Absolute XPath from the document root; SelectSingleNode returns the first matching
            // node, or null when that section is absent.
            _toolkitOptions = _xmlDocument.SelectSingleNode("/AppDeployToolkit_Config/Toolkit_Options");
            _msiOptions = _xmlDocument.SelectSingleNode("/AppDeployToolkit_Config/MSI_Options");
            _uiOptions = _xmlDocument.SelectSingleNode("/AppDeployToolkit_Config/UI_Options")!;
            _toastOptions = _xmlDocument.SelectSingleNode("/AppDeployToolkit_Config/Toast_Options");
        }

        Assets_Logo = Path.Combine(sourcePath, LogoRelativePath);
        Assets_Banner = Path.Combine(sourcePath, BannerRelativePath);
        Assets_Toast = Path.Combine(sourcePath, ToastLogoRelativePath);
    }

    /// <summary>
    /// A fixed string, independent of the loaded file.
    /// </summary>
    public string LatestVersion => "4.1.8";

    /// <summary>
    /// The asset paths are plain settable strings that are not stored in the XML; Save copies from
    /// whatever path they hold at that moment.
    /// </summary>
    public string Assets_Logo { get; set; }
    public string Assets_Banner { get; set; }
    public string Assets_Toast { get; set; }
    /// <summary>
    /// Each option property uses its own name, via nameof, as the child element name in its
    /// section, so renaming a property changes which XML element it reads and writes. Bool setters
    /// store value.ToString(), so they write "True" or "False", and int setters store decimal text.
    /// A missing element gives null, which is then handed to ToBoolean or ToInt.
    /// </summary>
    public bool Toolkit_RequireAdmin { get => GetToolkit_OptionsInnerText(nameof(Toolkit_RequireAdmin)).ToBoolean(); set => SetToolkit_OptionsInnerText(nameof(Toolkit_RequireAdmin), value.ToString()); }
    public string? Toolkit_TempPath { get => GetToolkit_OptionsInnerText(nameof(Toolkit_TempPath));  set => SetToolkit_OptionsInnerText(nameof(Toolkit_TempPath), value); }
    public string? Toolkit_RegPath { get => GetToolkit_OptionsInnerText(nameof(Toolkit_RegPath)); set => SetToolkit_OptionsInnerText(nameof(Toolkit_RegPath), value); }
    public string? Toolkit_LogPath { get => GetToolkit_OptionsInnerText(nameof(Toolkit_LogPath)); set => SetToolkit_OptionsInnerText(nameof(Toolkit_LogPath), value); }
    public string? Toolkit_TempPathNoAdminRights { get => GetToolkit_OptionsInnerText(nameof(Toolkit_TempPathNoAdminRights)); set => SetToolkit_OptionsInnerText(nameof(Toolkit_TempPathNoAdminRights), value); }
    public string? Toolkit_RegPathNoAdminRights { get => GetToolkit_OptionsInnerText(nameof(Toolkit_RegPathNoAdminRights)); set => SetToolkit_OptionsInnerText(nameof(Toolkit_RegPathNoAdminRights), value); }
    public string? Toolkit_LogPathNoAdminRights { get => GetToolkit_OptionsInnerText(nameof(Toolkit_LogPathNoAdminRights)); set => SetToolkit_OptionsInnerText(nameof(Toolkit_LogPathNoAdminRights), value); }
    public bool Toolkit_CompressLogs { get => GetToolkit_OptionsInnerText(nameof(Toolkit_CompressLogs)).ToBoolean(); set => SetToolkit_OptionsInnerText(nameof(Toolkit_CompressLogs), value.ToString()); }
    public string? Toolkit_LogStyle { get => GetToolkit_OptionsInnerText(nameof(Toolkit_LogStyle)); set => SetToolkit_OptionsInnerText(nameof(Toolkit_LogStyle), value); }
    public bool Toolkit_LogDebugMessage { get => GetToolkit_OptionsInnerText(nameof(Toolkit_LogDebugMessage)).ToBoolean(); set => SetToolkit_OptionsInnerText(nameof(Toolkit_LogDebugMessage), value.ToString()); }
    public int Toolkit_LogMaxSize { get => GetToolkit_OptionsInnerText(nameof(Toolkit_LogMaxSize)).ToInt(); set => SetToolkit_OptionsInnerText(nameof(Toolkit_LogMaxSize), $"{value}"); }
    public bool Toolkit_LogWriteToHost { get => GetToolkit_OptionsInnerText(nameof(Toolkit_LogWriteToHost)).ToBoolean(); set => SetToolkit_OptionsInnerText(nameof(Toolkit_LogWriteToHost), value.ToString()); }
    public bool Toolkit_LogAppend { get => GetToolkit_OptionsInnerText(nameof(Toolkit_LogAppend)).ToBoolean(); set => SetToolkit_OptionsInnerText(nameof(Toolkit_LogAppend), value.ToString()); }
    public int Toolkit_LogMaxHistory { get => GetToolkit_OptionsInnerText(nameof(Toolkit_LogMaxHistory)).ToInt(); set => SetToolkit_OptionsInnerText(nameof(Toolkit_LogMaxHistory), $"{value}"); }
    public bool Toolkit_UseRobocopy { get => GetToolkit_OptionsInnerText(nameof(Toolkit_UseRobocopy)).ToBoolean(); set => SetToolkit_OptionsInnerText(nameof(Toolkit_UseRobocopy), value.ToString()); }
    public string? Toolkit_CachePath { get => GetToolkit_OptionsInnerText(nameof(Toolkit_CachePath)); set => SetToolkit_OptionsInnerText(nameof(Toolkit_CachePath), value); }
    /// <summary>
    /// The MSI_ properties go through the MSI_Options helpers, with the same name-to-element
    /// mapping.
    /// </summary>
    public string? MSI_LoggingOptions { get => GetToolkit_MSIOptionsInnerText(nameof(MSI_LoggingOptions)); set => SetToolkit_MSIOptionsInnerText(nameof(MSI_LoggingOptions), value); }
    public string? MSI_LogPath { get => GetToolkit_MSIOptionsInnerText(nameof(MSI_LogPath)); set => SetToolkit_MSIOptionsInnerText(nameof(MSI_LogPath), value); }
    public string? MSI_LogPathNoAdminRights { get => GetToolkit_MSIOptionsInnerText(nameof(MSI_LogPathNoAdminRights)); set => SetToolkit_MSIOptionsInnerText(nameof(MSI_LogPathNoAdminRights), value); }
    public string? MSI_InstallParams { get => GetToolkit_MSIOptionsInnerText(nameof(MSI_InstallParams)); set => SetToolkit_MSIOptionsInnerText(nameof(MSI_InstallParams), value); }
    public string? MSI_SilentParams { get => GetToolkit_MSIOptionsInnerText(nameof(MSI_SilentParams)); set => SetToolkit_MSIOptionsInnerText(nameof(MSI_SilentParams), value); }
    public string? MSI_UninstallParams { get => GetToolkit_MSIOptionsInnerText(nameof(MSI_UninstallParams)); set => SetToolkit_MSIOptionsInnerText(nameof(MSI_UninstallParams), value); }
    public int MSI_MutexWaitTime { get => GetToolkit_MSIOptionsInnerText(nameof(MSI_MutexWaitTime)).ToInt(); set => SetToolkit_MSIOptionsInnerText(nameof(MSI_MutexWaitTime), $"{value}"); }
    /// <summary>
    /// From here the properties read and write the UI_Options section.
    /// </summary>
    public bool ShowBalloonNotifications { get => GetToolkit_UIOptionsInnerText(nameof(ShowBalloonNotifications)).ToBoolean(); set => SetToolkit_UIOptionsInnerText(nameof(ShowBalloonNotifications), value.ToString()); }
    public string? InstallationUI_LanguageOverride { get => GetToolkit_UIOptionsInnerText(nameof(InstallationUI_LanguageOverride)); set => SetToolkit_UIOptionsInnerText(nameof(InstallationUI_LanguageOverride), value); }
    public int InstallationUI_Timeout { get => GetToolkit_UIOptionsInnerText(nameof(InstallationUI_Timeout)).ToInt(); set => SetToolkit_UIOptionsInnerText(nameof(InstallationUI_Timeout), $"{value}"); }
    public int InstallationUI_ExitCode { get => GetToolkit_UIOptionsInnerText(nameof(InstallationUI_ExitCode)).ToInt(); set => SetToolkit_UIOptionsInnerText(nameof(InstallationUI_ExitCode), $"{value}"); }
    public int InstallationDefer_ExitCode { get => GetToolkit_UIOptionsInnerText(nameof(InstallationDefer_ExitCode)).ToInt(); set => SetToolkit_UIOptionsInnerText(nameof(InstallationDefer_ExitCode), $"{value}"); }
    public int InstallationPrompt_PersistInterval { get => GetToolkit_UIOptionsInnerText(nameof(InstallationPrompt_PersistInterval)).ToInt(); set => SetToolkit_UIOptionsInnerText(nameof(InstallationPrompt_PersistInterval), $"{value}"); }
    public int InstallationRestartPrompt_PersistInterval { get => GetToolkit_UIOptionsInnerText(nameof(InstallationRestartPrompt_PersistInterval)).ToInt(); set => SetToolkit_UIOptionsInnerText(nameof(InstallationRestartPrompt_PersistInterval), $"{value}"); }
    public int InstallationPromptToSave_Timeout { get => GetToolkit_UIOptionsInnerText(nameof(InstallationPromptToSave_Timeout)).ToInt(); set => SetToolkit_UIOptionsInnerText(nameof(InstallationPromptToSave_Timeout), $"{value}"); }
    public bool InstallationWelcomePrompt_DynamicRunningProcessEvaluation { get => GetToolkit_UIOptionsInnerText(nameof(InstallationWelcomePrompt_DynamicRunningProcessEvaluation)).ToBoolean(); set => SetToolkit_UIOptionsInnerText(nameof(InstallationWelcomePrompt_DynamicRunningProcessEvaluation), value.ToString()); }
    public int InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval { get => GetToolkit_UIOptionsInnerText(nameof(InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval)).ToInt(); set => SetToolkit_UIOptionsInnerText(nameof(InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval), $"{value}"); }

    /// <summary>
    /// Stored inverted: setting Toast_Disable to true writes "False" into the element, and reading
    /// "False" back gives true, so a round trip through this property keeps its value while the XML
    /// holds the opposite.
    /// </summary>
    public bool Toast_Disable { get => !GetToolkit_Toast_OptionsInnerText(nameof(Toast_Disable)).ToBoolean(); set => SetToolkit_Toast_OptionsInnerText(nameof(Toast_Disable), (!value).ToString()); }
    public string? Toast_AppName { get => GetToolkit_Toast_OptionsInnerText(nameof(Toast_AppName)); set => SetToolkit_Toast_OptionsInnerText(nameof(Toast_AppName), value); }

    /// <summary>
    /// Copies the three images under targetDirPath in the same relative layout as the source. With
    /// saveAsTemplate false, the asset properties are then repointed to those copies, so a later
    /// Save copies from the target. With true, they keep pointing at the original files.
    /// </summary>
    public void Save(string targetDirPath, bool saveAsTemplate)
    {
        // UTF-8 with indentation; the writer is disposed at the end of the block, which flushes
        // the file. Without a loaded document the target XML is left untouched.
        if (_xmlDocument != null)
        {
            using var writer = new XmlTextWriter(Path.Combine(targetDirPath, ConfigRelativePath), Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            _xmlDocument.Save(writer);
        }

        // The image copies run even when no XML document was loaded.
        var targetLogoPath = Path.Combine(targetDirPath, LogoRelativePath);
        IAdtConfig.CopyImage(Assets_Logo, targetLogoPath);

        var targetBannerPath = Path.Combine(targetDirPath, BannerRelativePath);
        IAdtConfig.CopyImage(Assets_Banner, targetBannerPath);

        var targetToastPath = Path.Combine(targetDirPath, ToastLogoRelativePath);
        IAdtConfig.CopyImage(Assets_Toast, targetToastPath);

        if (!saveAsTemplate)
        {
            Assets_Logo = targetLogoPath;
            Assets_Banner = targetBannerPath;
            Assets_Toast = targetToastPath;
        }
    }

    /// <summary>
    /// True whenever the element exists in the Toolkit section, whatever its value. An element
    /// holding "False" still counts, because only a missing section or element gives a null
    /// InnerText.
    /// </summary>
    public bool IsToolkit_OptionsEnabled(string option)
    {
        return GetToolkit_OptionsInnerText(option) != null;
    }

    /// <summary>
    /// The same presence test, against MSI_Options.
    /// </summary>
    public bool IsToolkit_MSIOptionsEnabled(string option)
    {
        return GetToolkit_MSIOptionsInnerText(option) != null;
    }

    /// <summary>
    /// The same presence test, against UI_Options.
    /// </summary>
    public bool IsToolkit_UIOptionsEnabled(string option)
    {
        return GetToolkit_UIOptionsInnerText(option) != null;
    }

    /// <summary>
    /// The same presence test, against Toast_Options.
    /// </summary>
    public bool IsToolkit_Toast_OptionsEnabled(string option)
    {
        return GetToolkit_Toast_OptionsInnerText(option) != null;
    }

    /// <summary>
    /// Every call throws; presence checks go through the section-specific Is*Enabled methods above.
    /// </summary>
    public bool IsToolkitOptionPresent(string option)
    {
        throw new NotImplementedException("Not used by v3");
    }

    /// <summary>
    /// option is used as a relative XPath, so a plain element name selects the first child element
    /// of that name. Returns null when the section or the element is missing.
    /// </summary>
    private string? GetToolkit_OptionsInnerText(string option)
    {
        return _toolkitOptions?.SelectSingleNode(option)?.InnerText;
    }

    /// <summary>
    /// Only updates an element that already exists; a missing section or element is ignored and
    /// nothing is created. A null value is written as empty text, which later reads back as ""
    /// rather than null.
    /// </summary>
    private void SetToolkit_OptionsInnerText(string option, string? value)
    {
        var node = _toolkitOptions?.SelectSingleNode(option);
        if (node != null)
        {
            node.InnerText = value ?? "";
        }
    }

    /// <summary>
    /// The same lookup as the Toolkit getter, against MSI_Options.
    /// </summary>
    private string? GetToolkit_MSIOptionsInnerText(string option)
    {
        return _msiOptions?.SelectSingleNode(option)?.InnerText;
    }

    /// <summary>
    /// The same update rules as the Toolkit setter, against MSI_Options.
    /// </summary>
    private void SetToolkit_MSIOptionsInnerText(string option, string? value)
    {
        var node = _msiOptions?.SelectSingleNode(option);
        if (node != null)
        {
            node.InnerText = value ?? "";
        }
    }

    /// <summary>
    /// The same lookup, against UI_Options.
    /// </summary>
    private string? GetToolkit_UIOptionsInnerText(string option)
    {
        return _uiOptions.SelectSingleNode(option)?.InnerText;
    }

    private void SetToolkit_UIOptionsInnerText(string option, string? value)
    {
        var node = _uiOptions.SelectSingleNode(option);
        if (node != null)
        {
            node.InnerText = value ?? "";
        }
    }

    /// <summary>
    /// The same lookup, against Toast_Options.
    /// </summary>
    private string? GetToolkit_Toast_OptionsInnerText(string option)
    {
        return _toastOptions?.SelectSingleNode(option)?.InnerText;
    }

    /// <summary>
    /// The same update rules, against Toast_Options.
    /// </summary>
    private void SetToolkit_Toast_OptionsInnerText(string option, string? value)
    {
        var node = _toastOptions?.SelectSingleNode(option);
        if (node != null)
        {
            node.InnerText = value ?? "";
        }
    }
}
