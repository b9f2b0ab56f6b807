using System;
using System.IO;

namespace SelraTix.Commons;

public static class PathExtensions
{
    /// <summary>
    /// Windows' MAX_PATH: without long-path support, paths of this length or more cannot be
    /// opened.
    /// </summary>
    private const int MaxPath = 260;

    /// <summary>
    /// Win32 ERROR_FILENAME_EXCED_RANGE, carried in the low word of an IOException's HResult.
    /// </summary>
    private const int ErrorFilenameExcedRange = 206;

    /// <summary>
    /// Tells whether the exception, or any exception inside it, failed because a path was too
    /// long: a PathTooLongException, an IOException with ERROR_FILENAME_EXCED_RANGE, or a
    /// DirectoryNotFoundException while filePath itself is at least MAX_PATH long. Null gives
    /// false.
    /// </summary>
    public static bool IsFilePathTooLongException(this Exception exception, string filePath)
    {
        for (var current = exception; current != null; current = current.InnerException)
        {
            if (current is PathTooLongException
                || (current is IOException && (current.HResult & 0xFFFF) == ErrorFilenameExcedRange))
            {
                return true;
            }

            if (current is DirectoryNotFoundException && filePath.IsNotEmpty() && Path.GetFullPath(filePath).Length >= MaxPath)
            {
                return true;
            }
        }

        return false;
    }
}
