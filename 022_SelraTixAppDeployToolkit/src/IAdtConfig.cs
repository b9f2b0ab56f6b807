/*
 * Contract for toolkit configuration: asset paths, logging, MSI parameters, prompt timing and exit
 * codes, plus checks for named toggle options and a Save to a directory. LatestVersion can only be
 * read, while every other setting can also be written. The static CopyImage helper copies an asset
 * image file into place.
 */
using System;
using System.IO;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit;

public interface IAdtConfig
{
    public String LatestVersion { get; }

    public String? Assets_Logo { get; set; }

    public String? Assets_Banner { get; set; }

    public String? Toolkit_CachePath { get; set; }

    public Boolean Toolkit_CompressLogs { get; set; }

    public Boolean Toolkit_LogAppend { get; set; }

    public Boolean Toolkit_LogDebugMessage { get; set; }

    public Int32 Toolkit_LogMaxHistory { get; set; }

    public Int32 Toolkit_LogMaxSize { get; set; }

    public String? Toolkit_LogPath { get; set; }

    public String? Toolkit_LogPathNoAdminRights { get; set; }

    public String? Toolkit_LogStyle { get; set; }

    public Boolean Toolkit_LogWriteToHost { get; set; }

    public String? Toolkit_RegPath { get; set; }

    public String? Toolkit_RegPathNoAdminRights { get; set; }

    public Boolean Toolkit_RequireAdmin { get; set; }

    public String? Toolkit_TempPath { get; set; }

    public String? Toolkit_TempPathNoAdminRights { get; set; }

    public Boolean Toolkit_UseRobocopy { get; set; }

    public String? MSI_InstallParams { get; set; }

    public String? MSI_LoggingOptions { get; set; }

    public String? MSI_LogPath { get; set; }

    public String? MSI_LogPathNoAdminRights { get; set; }

    public Int32 MSI_MutexWaitTime { get; set; }

    public String? MSI_SilentParams { get; set; }

    public String? MSI_UninstallParams { get; set; }

    public Boolean ShowBalloonNotifications { get; set; }

    public Int32 InstallationDefer_ExitCode { get; set; }

    public Int32 InstallationPrompt_PersistInterval { get; set; }

    public Int32 InstallationPromptToSave_Timeout { get; set; }

    public Int32 InstallationRestartPrompt_PersistInterval { get; set; }

    public Int32 InstallationUI_ExitCode { get; set; }

    public String? InstallationUI_LanguageOverride { get; set; }

    public Int32 InstallationUI_Timeout { get; set; }

    public Boolean InstallationWelcomePrompt_DynamicRunningProcessEvaluation { get; set; }

    public Int32 InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval { get; set; }

    /// <summary>
    /// Indicates if the toolkit_msi toggle option is enabled.
    /// </summary>
    public Boolean IsToolkit_MSIOptionsEnabled(string option);

    /// <summary>
    /// Indicates if the toolkit toggle option is enabled.
    /// </summary>
    public Boolean IsToolkit_OptionsEnabled(string option);

    /// <summary>
    /// Indicates if the toast toggle option is enabled.
    /// </summary>
    public Boolean IsToolkit_Toast_OptionsEnabled(string option);

    /// <summary>
    /// Indicates if the toolkit_ui toggle option is enabled.
    /// </summary>
    public Boolean IsToolkit_UIOptionsEnabled(string option);

    /// <summary>
    /// Indicates if the toolkit option is present.
    /// </summary>
    public bool IsToolkitOptionPresent(string option);

    /// <summary>
    /// The target is a directory path; what saveAsTemplate changes is left to each implementation.
    /// </summary>
    public void Save(string targetDirPath, bool saveAsTemplate);

    public static void CopyImage(string source, string target)
    {
        // Nothing happens unless both paths are non-empty, they differ and the source exists;
        // otherwise the call returns without copying or reporting.
        if (source.IsNotEmpty() &&
            target.IsNotEmpty() &&
            source != target &&
            File.Exists(source))
        {
            string directory = Path.GetDirectoryName(target);
            // Creates missing target folders, so a copy into a new package layout does not fail on
            // the directory.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // An existing target is overwritten.
            File.Copy(source, target, overwrite: true);
            var fileInfo = new FileInfo(target);
            // Clears the read-only flag on the copied file so a later copy or edit can still write
            // to it.
            if (fileInfo.Exists && fileInfo.IsReadOnly)
            {
                fileInfo.IsReadOnly = false;
            }
        }
    }
}
