using System;
using System.IO.Compression;

namespace MasterWrapper.Extensions;

public static class ZipArchiveExtensions
{
    public static ZipArchiveEntry GetEntryIgnoreCase(this ZipArchive archive, string entryName)
    {
        ArgumentNullException.ThrowIfNull(archive);
        // An empty name would never match, so it is rejected up front.
        ArgumentException.ThrowIfNullOrEmpty(entryName);

        //Try first the exact match
        var entry = archive.GetEntry(entryName);
        if (entry != null)
        {
            return entry;
        }
        
        //Try iterating over entries for a case-insensitive match
        //Compare the entire path
        //Replace maps the path separators in both directions (\ and /)
        foreach (var e in archive.Entries)
        {
            // Both separator forms are tried, so a caller can pass either "a/b.txt" or "a\b.txt".
            if (string.Equals(e.FullName.Replace('\\', '/'), entryName, StringComparison.OrdinalIgnoreCase))
            {
                return e;
            }

            if (string.Equals(e.FullName.Replace('/', '\\'), entryName, StringComparison.OrdinalIgnoreCase))
            {
                return e;
            }
        }

        //Entry not found
        return null;
    }
}
