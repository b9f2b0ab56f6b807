/*
 * Supplies the relative file names and default folder of a version-four toolkit layout, where the
 * module files sit in a PSAppDeployToolkit subfolder.
 */
using System.IO;

namespace SelraTix.AppDeployToolkit;

/// <summary>
/// Represents singleton access to version-four-specific ADT files and folders.
/// </summary>
public class AdtV4FilesAndFolders : IAdtFilesAndFolders
{
    /// <summary>
    /// Uses the same shared root as version three, with a "v4" subfolder.
    /// </summary>
    public string DefaultToolkitDirectory { get => Path.Combine(IAdtFilesAndFolders.DefaultToolkitRootDirectory, "v4"); }

    public string ADTScriptRelativePath { get => "Invoke-AppDeployToolkit.ps1"; }

    public string ADTExeRelativePath { get => "Invoke-AppDeployToolkit.exe"; }

    public string ModuleScriptRelativePath { get => Path.Combine("PSAppDeployToolkit", "PSAppDeployToolkit.psm1"); }

    /// <summary>
    /// Unlike the version-three list, this one leaves out the executable. It reuses the module
    /// script property so the two paths stay the same.
    /// </summary>
    public System.Collections.Immutable.ImmutableList<string> Signables => [
        ADTScriptRelativePath,
        ((IAdtFilesAndFolders)this).DetectionScriptSupportFileRelativePath,
        ModuleScriptRelativePath,
        Path.Combine("PSAppDeployToolkit.Extensions", "PSAppDeployToolkit.Extensions.psm1")
    ];

    /// <summary>
    /// The manifest sits beside the module script but is not in the signable list.
    /// </summary>
    public string ModuleManifest { get => Path.Combine("PSAppDeployToolkit", "PSAppDeployToolkit.psd1"); }
}
