/*
 * Supplies the relative file names and default folder of a version-three toolkit layout, including
 * the set of files that are to be signed.
 */
using System.IO;

namespace SelraTix.AppDeployToolkit;

/// <summary>
/// Represents singleton access to version-three-specific ADT files and folders.
/// </summary>
public class AdtV3FilesAndFolders : IAdtFilesAndFolders
{
    /// <summary>
    /// Appends a "v3" subfolder to the shared root, so each toolkit version gets its own folder
    /// under that root.
    /// </summary>
    public string DefaultToolkitDirectory { get => Path.Combine(IAdtFilesAndFolders.DefaultToolkitRootDirectory,"v3");}

    public string ADTScriptRelativePath { get => "Deploy-Application.ps1"; }

    public string ADTExeRelativePath { get => "Deploy-Application.exe"; }

    /// <summary>
    /// A new list is built on every read. The detection support file comes through the interface,
    /// because this class declares no such member.
    /// </summary>
    public System.Collections.Immutable.ImmutableList<string> Signables => [
        "Deploy-Application.exe",
        ADTScriptRelativePath,
        Path.Combine("AppDeployToolkit", "AppDeployToolkitExtensions.ps1"),
        Path.Combine("AppDeployToolkit", "AppDeployToolkitHelp.ps1"),
        Path.Combine("AppDeployToolkit", "AppDeployToolkitMain.ps1"),
        Path.Combine("AppDeployToolkit", "RunHidden.vbs"),
        ((IAdtFilesAndFolders)this).DetectionScriptSupportFileRelativePath
    ];
}
