using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace SelraTix.Commons;

public static class DirectoryExtensions
{
    /// <summary>
    /// Copies the whole tree under sourceDirectory into destinationDirectory, creating folders as
    /// needed. Existing files are replaced unless overwrite is false, in which case copying one
    /// throws. With deleteDestFilesIfNotExistInSource, files in the destination that have no
    /// counterpart in the source are deleted afterwards (folders are kept), so the files end up as
    /// an exact copy.
    /// </summary>
    public static void CopyDirectory(this string sourceDirectory, string destinationDirectory, bool overwrite = true, bool deleteDestFilesIfNotExistInSource = false)
    {
        Directory.CreateDirectory(destinationDirectory);

        foreach (var directory in Directory.EnumerateDirectories(sourceDirectory, "*", SearchOption.AllDirectories))
        {
            Directory.CreateDirectory(Path.Combine(destinationDirectory, Path.GetRelativePath(sourceDirectory, directory)));
        }

        foreach (var file in Directory.EnumerateFiles(sourceDirectory, "*", SearchOption.AllDirectories))
        {
            File.Copy(file, Path.Combine(destinationDirectory, Path.GetRelativePath(sourceDirectory, file)), overwrite);
        }

        if (deleteDestFilesIfNotExistInSource)
        {
            // Listed first, so deleting does not disturb the enumeration.
            foreach (var file in Directory.GetFiles(destinationDirectory, "*", SearchOption.AllDirectories))
            {
                if (!File.Exists(Path.Combine(sourceDirectory, Path.GetRelativePath(destinationDirectory, file))))
                {
                    File.Delete(file);
                }
            }
        }
    }

    /// <summary>
    /// Waits until every file under the directory can be opened exclusively, checking every 250 ms,
    /// but no longer than timeout. Returns false when some file was still in use at the end; a
    /// missing directory counts as released.
    /// </summary>
    public static bool WaitForFilesRelease(this string directory, TimeSpan timeout)
    {
        var stopwatch = Stopwatch.StartNew();
        while (true)
        {
            if (!Directory.Exists(directory) || Directory.EnumerateFiles(directory, "*", SearchOption.AllDirectories).All(IsReleased))
            {
                return true;
            }

            if (stopwatch.Elapsed >= timeout)
            {
                return false;
            }

            Thread.Sleep(250);
        }
    }

    private static bool IsReleased(string file)
    {
        try
        {
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                return true;
            }
        }
        catch (FileNotFoundException)
        {
            // Deleted meanwhile: nothing holds it any more.
            return true;
        }
        catch (IOException)
        {
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            // Read-only files cannot be opened for writing; whether they are in use is not known,
            // so they are not waited for.
            return true;
        }
    }

    /// <summary>
    /// Deletes the directory with everything in it, read-only files included. A null, empty or
    /// missing path does nothing.
    /// </summary>
    public static void DeleteDirectory(this string directory)
    {
        if (directory.IsEmpty() || !Directory.Exists(directory))
        {
            return;
        }

        foreach (var file in Directory.EnumerateFiles(directory, "*", SearchOption.AllDirectories))
        {
            File.SetAttributes(file, FileAttributes.Normal);
        }

        Directory.Delete(directory, true);
    }
}
