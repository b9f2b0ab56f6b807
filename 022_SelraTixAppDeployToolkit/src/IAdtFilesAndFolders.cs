/*
 * Describes a toolkit package's layout. The default relative paths are built with Path.Combine, so
 * they use the platform's separator. Implementations supply the toolkit directory, the script and
 * executable paths, and the list of signable files.
 */
using System;
using System.IO;
using System.Collections.Immutable;

namespace SelraTix.AppDeployToolkit;

public interface IAdtFilesAndFolders
{
    /// <summary>
    /// Toolkit folder beside the running application's base directory, worked out again on each
    /// access.
    /// </summary>
    public static string DefaultToolkitRootDirectory => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Toolkit");

    string DefaultToolkitDirectory { get; }

    /// <summary>
    /// Paths below are relative to the package root and use the platform's separator.
    /// </summary>
    public string FilesDirectoryRelativePath => "Files";

    public string SupportFilesDirectoryRelativePath => "SupportFiles";

    public string VsCodeDirectoryRelativePath => ".vscode";

    public string DescriptionSupportFileRelativePath => Path.Combine("SupportFiles", "AppDescription.txt");

    public string NotesSupportFileRelativePath => Path.Combine("SupportFiles", "AppNotes.txt");

    public string AppLogoRelativePath => Path.Combine("SupportFiles", "AppLogo.png");

    public string PackageInfoSupportFileRelativePath => Path.Combine("SupportFiles", "PackageInfo.json");

    public string DetectionScriptSupportFileRelativePath => Path.Combine("SupportFiles", "AppDetectionScript.ps1");

    string ADTScriptRelativePath { get; }

    string ADTExeRelativePath { get; }

    public ImmutableList<string> Signables { get; }
}
