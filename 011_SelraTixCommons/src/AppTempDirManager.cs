using System;
using System.IO;

namespace SelraTix.Commons;

/// <summary>
/// The application's folders under the system temp folder: "Files" for temporary files, "FilesAlt"
/// as a second such folder, and "Clipboard" for files handed to the clipboard, which outlive
/// ClearTempDirs.
/// </summary>
public static class AppTempDirManager
{
    private static readonly string TempDirPath = Path.Combine(Path.GetTempPath(), "SelraTix");

    private static readonly string TempFilesDirPath = Path.Combine(TempDirPath, "Files");

    private static readonly string TempFilesAltDirPath = Path.Combine(TempDirPath, "FilesAlt");

    private static readonly string ClipboardTempDirPath = Path.Combine(TempDirPath, "Clipboard");

    /// <summary>
    /// The root of the application's temp folders; it is not created here.
    /// </summary>
    public static string GetTemptDirPath() => TempDirPath;

    public static string GetTempFileDirPath() => CreateIfMissing(TempFilesDirPath);

    public static string GetTempFilesAltDirPath() => CreateIfMissing(TempFilesAltDirPath);

    public static string GetClipboardTempDir() => CreateIfMissing(ClipboardTempDirPath);

    /// <summary>
    /// A new unique path in the temp files folder. Only the folder is created, not the file, so
    /// the caller may create, copy to or rename it.
    /// </summary>
    public static string GetTempFilePath() => Path.Combine(GetTempFileDirPath(), Guid.NewGuid().ToString("N") + ".tmp");

    public static void CreateTempDirs()
    {
        CreateIfMissing(TempFilesDirPath);
        CreateIfMissing(TempFilesAltDirPath);
        CreateIfMissing(ClipboardTempDirPath);
    }

    /// <summary>
    /// Empties the temp files folders; the clipboard folder is left alone. Entries that cannot be
    /// deleted, e.g. files still in use, are skipped.
    /// </summary>
    public static void ClearTempDirs()
    {
        Clear(TempFilesDirPath);
        Clear(TempFilesAltDirPath);
    }

    public static void ClearClipboardTempDir() => Clear(ClipboardTempDirPath);

    /// <summary>
    /// Plain prefix test on the path, case-sensitive; null gives false.
    /// </summary>
    public static bool IsTempDir(string path) => path.SafeToString().StartsWith(TempDirPath, StringComparison.Ordinal);

    public static bool IsClipboardTempDir(string path) => path.SafeToString().StartsWith(ClipboardTempDirPath, StringComparison.Ordinal);

    private static string CreateIfMissing(string directory)
    {
        Directory.CreateDirectory(directory);
        return directory;
    }

    private static void Clear(string directory)
    {
        if (!Directory.Exists(directory))
        {
            return;
        }

        foreach (var file in Directory.GetFiles(directory))
        {
            try
            {
                File.Delete(file);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // Still in use: left for a later clean-up.
            }
        }

        foreach (var subDirectory in Directory.GetDirectories(directory))
        {
            try
            {
                Directory.Delete(subDirectory, true);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // Still in use: left for a later clean-up.
            }
        }
    }
}
