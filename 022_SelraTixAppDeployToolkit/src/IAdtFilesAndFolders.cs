using System;
using System.IO;
using System.Collections.Immutable;

namespace SelraTix.AppDeployToolkit;

public interface IAdtFilesAndFolders
{
    /// <summary>
    /// Default toolkit root lies next to the running application.
    /// </summary>
    public static string DefaultToolkitRootDirectory => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Toolkit");

    string DefaultToolkitDirectory { get; }

    /// <summary>
    /// Paths below are relative to the package root and use Windows separators.
    /// </summary>
    public string FilesDirectoryRelativePath => "Files";

    public string SupportFilesDirectoryRelativePath => "SupportFiles";

    public string VsCodeDirectoryRelativePath => ".vscode";

    public string DescriptionSupportFileRelativePath => "SupportFiles\\AppDescription.txt";

    public string NotesSupportFileRelativePath => "SupportFiles\\AppNotes.txt";

    public string AppLogoRelativePath => "SupportFiles\\AppLogo.png";

    public string PackageInfoSupportFileRelativePath => "SupportFiles\\PackageInfo.json";

    public string DetectionScriptSupportFileRelativePath => "SupportFiles\\AppDetectionScript.ps1";

    string ADTScriptRelativePath { get; }

    string ADTExeRelativePath { get; }

    public ImmutableList<string> Signables { get; }
}
