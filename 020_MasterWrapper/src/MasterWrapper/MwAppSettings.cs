using System;
using System.IO;
using SelraTix.Commons.Config;
using SelraTix.WinUI.Commons;
using MasterWrapper.Templates;

namespace MasterWrapper;

/// <summary>
/// The app's settings (mw.config beside the program, the user's copy under %AppData%\SelraTix) and
/// the window position kept between runs.
/// </summary>
public class MwAppSettings : AppSettingsConfig, IWindowStartupPositionSettings
{
    public MwAppSettings(TemplatesSettings templatesSettings)
        : base(null, "mw.config", @"%AppData%\SelraTix\mw.config", typeof(WindowState))
    {
        TemplatesSettings = templatesSettings;
    }

    /// <summary>
    /// Per-user folder for the JIT profile, the user's licence and the snippets.
    /// </summary>
    public static string UserDataDirectory { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SelraTix", "Master Wrapper");

    public TemplatesSettings TemplatesSettings { get; }

    /// <summary>
    /// Relative template paths (e.g. "Toolkit\v4") are resolved against this folder.
    /// </summary>
    public string BaseDirectory => AppDomain.CurrentDomain.BaseDirectory;

    public string UserLicenseFile => Path.Combine(UserDataDirectory, "license.lic");

    public bool PromptToOpenFilesDirectory
    {
        get => Get<bool?>() ?? true;
        set => Set(nameof(PromptToOpenFilesDirectory), (bool?)value);
    }

    public bool CheckIfSaveDirectoryIsEmpty
    {
        get => Get<bool?>() ?? true;
        set => Set(nameof(CheckIfSaveDirectoryIsEmpty), (bool?)value);
    }

    /// <summary>
    /// Runs PowerShell Editor Services behind the script editor (IntelliSense, diagnostics).
    /// </summary>
    public bool EnablePSES
    {
        get => Get<bool?>() ?? true;
        set => Set(nameof(EnablePSES), (bool?)value);
    }

    /// <summary>
    /// The JSON file that holds the user's own snippets.
    /// </summary>
    public string UserSnippetsFile
    {
        get => Get<string>() ?? Path.Combine(UserDataDirectory, "Snippets", "user.snippets.json");
        set => Set(nameof(UserSnippetsFile), value);
    }

    /// <summary>
    /// Comma-separated executables never proposed as processes to close.
    /// </summary>
    public string ProcessesToCloseExclusion
    {
        get => Get<string>();
        set => Set(nameof(ProcessesToCloseExclusion), value);
    }

    /// <summary>
    /// Registry key written by the app detection command when a project has none; empty when unset.
    /// </summary>
    public string DetectionKey
    {
        get => Get<string>();
        set => Set(nameof(DetectionKey), value);
    }

    public int? WindowTop
    {
        get => Get<int?>();
        set => Set(nameof(WindowTop), value);
    }

    public int? WindowLeft
    {
        get => Get<int?>();
        set => Set(nameof(WindowLeft), value);
    }

    public int? WindowHeight
    {
        get => Get<int?>();
        set => Set(nameof(WindowHeight), value);
    }

    public int? WindowWidth
    {
        get => Get<int?>();
        set => Set(nameof(WindowWidth), value);
    }

    public ulong? DisplayId
    {
        get => Get<ulong?>();
        set => Set(nameof(DisplayId), value);
    }

    public WindowState? WindowState
    {
        get => Get<WindowState?>();
        set => Set(nameof(WindowState), value);
    }

    public void Save() => Save(true, false);
}
