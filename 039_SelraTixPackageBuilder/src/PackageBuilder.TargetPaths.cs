namespace SelraTix.Package.Builder;

public partial class PackageBuilder
{
    /// <summary>
    /// Target paths are paths of the Windows machine the package installs on, whatever machine
    /// builds it: the parts are joined with a backslash, and a relative path of this machine gets
    /// backslashes too. For example "C:\App\" and "bin/a.dll" give "C:\App\bin\a.dll".
    /// </summary>
    private static string CombineTargetPath(string targetPath, string relativePath)
    {
        relativePath = relativePath.Replace(Path.DirectorySeparatorChar, '\\').TrimStart('\\');
        return targetPath.EndsWith('\\') ? targetPath + relativePath : targetPath + "\\" + relativePath;
    }
}
