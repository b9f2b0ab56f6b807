using System;
using System.IO;
using System.Reflection.PortableExecutable;

namespace SelraTix.Commons;

public static class FileSystemHelpers
{
    /// <summary>
    /// True when the file is a PE image (exe, dll) built for a 64-bit machine: x64, ARM64 or
    /// Itanium. Files that are missing, unreadable or not PE images give false.
    /// </summary>
    public static bool Is64bit(string filePath)
    {
        try
        {
            using var stream = File.OpenRead(filePath);
            var machine = new PEHeaders(stream).CoffHeader.Machine;
            return machine == Machine.Amd64 || machine == Machine.Arm64 || machine == Machine.IA64;
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is BadImageFormatException || e is ArgumentException)
        {
            return false;
        }
    }

    /// <summary>
    /// Total size in bytes and number of the files in the directory and all its subdirectories; a
    /// missing directory gives (0, 0).
    /// </summary>
    public static (long FileSize, int FileCount) GetDirectorySizeAndFileCount(string path)
    {
        long size = 0;
        var count = 0;
        // Callers pass a package's setup file: its folder is what gets measured.
        var directoryPath = File.Exists(path) ? Path.GetDirectoryName(path) : path;
        if (Directory.Exists(directoryPath))
        {
            foreach (var file in new DirectoryInfo(directoryPath).EnumerateFiles("*", SearchOption.AllDirectories))
            {
                size += file.Length;
                count++;
            }
        }

        return (size, count);
    }

    private static readonly string[] SizeUnits = { "B", "KB", "MB", "GB", "TB" };

    /// <summary>
    /// Size with 1024-based units and at most two decimals, e.g. 1536 gives "1.5 KB" (the decimal
    /// separator follows the current culture).
    /// </summary>
    public static string FormatFileSize(long bytes)
    {
        double size = bytes;
        var unit = 0;
        while (Math.Abs(size) >= 1024 && unit < SizeUnits.Length - 1)
        {
            size /= 1024;
            unit++;
        }

        return $"{size:0.##} {SizeUnits[unit]}";
    }
}
