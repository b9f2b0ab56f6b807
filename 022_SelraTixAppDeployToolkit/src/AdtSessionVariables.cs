using SelraTix.AppDeployToolkit.RegularExpressions;

namespace SelraTix.AppDeployToolkit;

/// <summary>
/// Session variables for App Deploy ToolKit.
/// </summary>
/// <remarks>This is the version-agnostic base implementation. You cannot instantiate
/// this -- use an implementation specific to the targeted ADT version.</remarks>
public abstract class AdtSessionVariables : IAdtSessionVariables
{
    #region Required Parsers (Must Be Implemented By Derived Classes)

    /// <summary>
    /// Parser for the deployment mode.
    /// </summary>
    protected abstract RegexGroupParser<string> DeployModeParser { get; }

    /// <summary>
    /// Parser for whether reboot pass-thru is suppressed.
    /// </summary>
    protected abstract RegexGroupParser<bool> SuppressRebootPassThruParser { get; }

    /// <summary>
    /// Parser for whether terminal server mode is enabled.
    /// </summary>
    protected abstract RegexGroupParser<bool> IsTerminalServerModeParser { get; }

    /// <summary>
    /// Parser for the application name.
    /// </summary>
    protected abstract RegexGroupParser<string> AppNameParser { get; }

    /// <summary>
    /// Parser for the application version.
    /// </summary>
    protected abstract RegexGroupParser<string> AppVersionParser { get; }

    /// <summary>
    /// Parser for the application vendor.
    /// </summary>
    protected abstract RegexGroupParser<string> AppVendorParser { get; }

    /// <summary>
    /// Parser for the application architecture.
    /// </summary>
    protected abstract RegexGroupParser<string> AppArchitectureParser { get; }

    /// <summary>
    /// Parser for the application language.
    /// </summary>
    protected abstract RegexGroupParser<string> AppLanguageParser { get; }

    /// <summary>
    /// Parser for the application revision.
    /// </summary>
    protected abstract RegexGroupParser<string> AppRevisionParser { get; }

    /// <summary>
    /// Parser for the app script date.
    /// </summary>
    protected abstract RegexGroupParser<string> AppScriptDateParser { get; }

    /// <summary>
    /// Parser for the app script author.
    /// </summary>
    protected abstract RegexGroupParser<string> AppScriptAuthorParser { get; }

    /// <summary>
    /// Parser for the deploy app script version.
    /// </summary>
    protected abstract RegexGroupParser<string> DeployAppScriptVersionParser { get; }

    /// <summary>
    /// Parser for whether logging is disabled.
    /// </summary>
    protected abstract RegexGroupParser<bool> DisableLoggingParser { get; }

    #endregion

    #region Public Properties

    /// <summary>
    /// The string properties start out null and are only filled by Read or by a caller; Write
    /// passes them to the parsers unchanged.
    /// </summary>
    public string DeployMode { get; set; } = null!;

    public bool SuppressRebootPassThru { get; set; }

    /// <summary>
    /// Virtual so a version-specific class can supply its own default or storage for a setting that
    /// a script may omit.
    /// </summary>
    public virtual bool IsTerminalServerMode { get; set; }

    public string AppName { get; set; } = null!;

    public string AppVersion { get; set; } = null!;

    public string AppVendor { get; set; } = null!;

    public string AppArchitecture { get; set; } = null!;

    public string AppLanguage { get; set; } = null!;

    public string AppRevision { get; set; } = null!;

    public string AppScriptAuthor { get; set; } = null!;

    public string AppScriptDate { get; set; } = null!;

    public string DeployAppScriptVersion { get; set; } = null!;

    public virtual bool DisableLogging { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Reads every session variable from the script text, replacing the current values. Each parser
    /// is applied independently to the full content, so the order of reads does not affect the
    /// results.
    /// </summary>
    public virtual void Read(string content)
    {
        // Required properties - always read directly.
        DeployMode = DeployModeParser.ReadWithNull(content);
        // Unlike the two flags guarded by a success check, this read assigns whatever the parser
        // returns, even when the setting is not found.
        SuppressRebootPassThru = SuppressRebootPassThruParser.Read(content);
        // Terminal server mode only overwrites the current value when the parser reports success,
        // so a default set by a derived class or an earlier read survives when the setting is
        // absent.
        bool isTerminalServerMode = IsTerminalServerModeParser.Read(content, out bool tsmSuccess);
        if (tsmSuccess)
        {
            IsTerminalServerMode = isTerminalServerMode;
        }
        AppName = AppNameParser.Read(content);
        AppVersion = AppVersionParser.Read(content);
        AppVendor = AppVendorParser.Read(content);
        AppArchitecture = AppArchitectureParser.Read(content);
        AppLanguage = AppLanguageParser.Read(content);
        AppRevision = AppRevisionParser.Read(content);
        AppScriptDate = AppScriptDateParser.Read(content);
        AppScriptAuthor = AppScriptAuthorParser.Read(content);
        DeployAppScriptVersion = DeployAppScriptVersionParser.Read(content);
        // Logging is handled like terminal server mode: a failed read leaves the existing value in
        // place instead of resetting it to false.
        bool disableLogging = DisableLoggingParser.Read(content, out bool dlSuccess);
        if (dlSuccess)
        {
            DisableLogging = disableLogging;
        }
    }

    /// <summary>
    /// Each parser receives the output of the previous one, so every write must return the whole
    /// content with only its own setting changed. Writing the string properties before a Read
    /// leaves them null.
    /// </summary>
    public virtual void Write(ref string content)
    {
        content = DeployModeParser.Write(content, DeployMode);
        content = SuppressRebootPassThruParser.Write(content, SuppressRebootPassThru);
        content = IsTerminalServerModeParser.Write(content, IsTerminalServerMode);
        content = AppNameParser.Write(content, AppName);
        content = AppVersionParser.Write(content, AppVersion);
        content = AppVendorParser.Write(content, AppVendor);
        content = AppArchitectureParser.Write(content, AppArchitecture);
        content = AppLanguageParser.Write(content, AppLanguage);
        content = AppRevisionParser.Write(content, AppRevision);
        content = AppScriptDateParser.Write(content, AppScriptDate);
        content = AppScriptAuthorParser.Write(content, AppScriptAuthor);
        content = DeployAppScriptVersionParser.Write(content, DeployAppScriptVersion);
        content = DisableLoggingParser.Write(content, DisableLogging);
    }

    #endregion
}
