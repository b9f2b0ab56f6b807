/*
 * Finds file and directory paths inside free text, such as a registry value, and resolves them to
 * database keys through lookups supplied by the caller. Search cuts the text at the system drive
 * root and at %SystemRoot. For each piece it tries an exact directory, then an exact file, and
 * finally the longest prefix that resolves, splitting by backslash for directories and by each
 * character in FilePathSeperators for files. Each result keeps the path as written in the text, so
 * callers can replace that exact substring.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SelraTix.Commons;
using SelraTix.Shared;

namespace SelraTix.Services
{
    public class PathToKeySearchService
    {
        private const string RootDriveEnvVar = "%SystemRoot";

        /// <summary>
        /// Characters that may end a file path inside a command line or a list; each one is tried
        /// as a split point.
        /// </summary>
        private readonly IReadOnlyCollection<char> FilePathSeperators = new List<char>
        {
            ' ', '\\', ',', '/', ':', '?', '*', '"', '|', '<', '>'

        }.AsReadOnly();

        public IEnumerable<PathToKeySearchResult> Search(string text, Func<string, string> searchFileKey, Func<string, string> searchDirectoryKey = null)
        {
            var allResults = new List<PathToKeySearchResult>();
            // Lower-cased root of the system directory, for example "c:\"; the matching below
            // ignores case.
            var rootDrive = Path.GetPathRoot(Environment.SystemDirectory).ToLower();

            if (text.IsNotEmpty())
            {
                var splitPaths = new List<string>();

                // The text is cut to start at the first occurrence of the root, so anything before
                // it is dropped, and the %SystemRoot check below only sees the remainder.
                if (text.Contains(rootDrive, StringComparison.OrdinalIgnoreCase))
                {
                    var indexStart = text.IndexOf(rootDrive, StringComparison.OrdinalIgnoreCase);
                    text = text.Substring(indexStart);
                    splitPaths.AddRange(Regex.Split(text, Regex.Escape("?<=[" + rootDrive + "]"), RegexOptions.IgnoreCase).Where(s => s.IsNotEmpty()));
                }

                //note: need SystemRoot in case the RootDrive is not the same as the SystemRoot
                if (text.Contains(RootDriveEnvVar, StringComparison.OrdinalIgnoreCase))
                {
                    var indexStart = text.IndexOf(RootDriveEnvVar, StringComparison.OrdinalIgnoreCase);
                    text = text.Substring(indexStart);
                    splitPaths.AddRange(Regex.Split(text, Regex.Escape("?<=[" + RootDriveEnvVar + "]"), RegexOptions.IgnoreCase).Where(s => s.IsNotEmpty()));
                }

                if (splitPaths.IsNotEmpty())
                {
                    foreach (var path in splitPaths)
                    {
                        var searchable = path.Trim();
                        // Trailing quotes, including ones with spaces between them, are removed
                        // until none remain.
                        while (searchable.EndsWith("\""))
                        {
                            searchable = searchable.TrimEnd('\"').Trim();
                        }

                        var directoryResult = FindDirectoryKey(searchable, searchDirectoryKey);
                        var fileResult = FindFileKey(searchable, searchFileKey);

                        // A directory wins only when the piece ends with a backslash; otherwise an
                        // exact file match is preferred.
                        if (directoryResult != null && searchable.EndsWith(@"\"))
                        {
                            //take directory
                            allResults.Add(directoryResult);
                            continue;
                        }
                        if (fileResult != null)
                        {
                            //take file
                            allResults.Add(fileResult);
                            continue;
                        }


                        //split path and check directories
                        var results = new List<PathToKeySearchResult>();

                        //search dir by directory seperator
                        var dirSearch = SearchDirKeyBySeperator(searchable, searchDirectoryKey);
                        if (dirSearch != null)
                        {
                            results.Add(dirSearch);
                        }

                        //search dir by file sperator
                        var allFileSearch = FilePathSeperators.Select(sep => SearchFileKeyBySeperator(searchable, sep, searchFileKey))
                            .Where(result => result != null)
                            .OrderByDescending(result => result.Path.Length);

                        var fileSearch = allFileSearch.FirstOrDefault();
                        if (fileSearch != null)
                        {
                            results.Add(fileSearch);
                        }

                        // Between the deepest directory prefix and the best file prefix, the
                        // longer path is taken; on a tie the directory wins because it was added
                        // first and the sort is stable.
                        var bestResult = results.OrderByDescending(result => result.Path.Length).FirstOrDefault();
                        if (bestResult != null)
                        {
                            allResults.Add(bestResult);
                        }
                    }
                }
                else
                {
                    // When the text contains neither the drive root nor %SystemRoot, only the
                    // whole text is tried, and only as a directory.
                    var directoryResult = FindDirectoryKey(text, searchDirectoryKey);
                    if (directoryResult != null)
                    {
                        allResults.Add(directoryResult);
                    }
                }
            }
            return allResults;
        }

        /// <summary>
        /// Rebuilds the path one backslash-separated token at a time. For example
        /// "c:\app\bin\x.dll" yields "c:\", "c:\app\", "c:\app\bin\" and then the full text, which
        /// gets no separator appended. Only prefixes ending in a backslash are looked up, and the
        /// last hit, the deepest directory, is returned.
        /// </summary>
        private PathToKeySearchResult SearchDirKeyBySeperator(string textWithRootDrive, Func<string, string> searchDirectoryKey)
        {
            var searchResults = new List<PathToKeySearchResult>();
            var tokens = textWithRootDrive.Split(Path.DirectorySeparatorChar);
            var searchString = String.Empty;
            foreach (var token in tokens)
            {
                searchString += token;
                if (searchString != textWithRootDrive)
                {
                    searchString +=Path.DirectorySeparatorChar;
                }
                var searchable = searchString.Trim();
                while (searchable.EndsWith("\""))
                {
                    searchable = searchable.TrimEnd('\"').Trim();
                }

                //skip files to match case in SearchFileKeyBySeperator
                if (searchable.EndsWith(@"\"))
                {
                    var nextResult = FindDirectoryKey(searchable, searchDirectoryKey);
                    if (nextResult != null)
                    {
                        searchResults.Add(nextResult);
                    }
                }
            }
            return searchResults.LastOrDefault();
        }

        /// <summary>
        /// Grows the prefix token by token, restoring the separator between tokens, and returns the
        /// longest prefix that resolves to a file, or null.
        /// </summary>
        private PathToKeySearchResult SearchFileKeyBySeperator(string textWithRootDrive, char seperator, Func<string, string> searchFileKey)
        {
            var searchResults = new List<PathToKeySearchResult>();
            var tokens = textWithRootDrive.Split(seperator);
            var searchString = String.Empty;
            foreach (var token in tokens)
            {
                if (searchString.IsNotEmpty())
                {
                    searchString += seperator;
                }
                searchString += token;
                var searchable = searchString.Trim();
                while (searchable.EndsWith("\""))
                {
                    searchable = searchable.TrimEnd('\"').Trim();
                }

                var nextResult = FindFileKey(searchable, searchFileKey);
                if (nextResult != null)
                {
                    searchResults.Add(nextResult);
                }
            }
            return searchResults.LastOrDefault();
        }

        private PathToKeySearchResult FindDirectoryKey(string possiblePath, Func<string, string> searchDirectoryKey)
        {
            var envExpanded = DbFileNameUtils.ExpandPath(possiblePath);
            // The directory lookup runs only when DbFileNameUtils.ExpandPath leaves the text
            // unchanged, ignoring case; with no directory lookup supplied, the result is null.
            if (possiblePath.Equals(envExpanded, StringComparison.OrdinalIgnoreCase))
            {
                var directoryKey = searchDirectoryKey?.Invoke(possiblePath);
                if (directoryKey.IsNotEmpty())
                {
                    return new PathToKeySearchResult(directoryKey, possiblePath, true, false);
                }
            }
            return null;
        }

        /// <summary>
        /// The file lookup receives the expanded form from ExpandAndHandlePathsWithoutExtensions,
        /// but the result stores the text as given.
        /// </summary>
        private PathToKeySearchResult FindFileKey(string possiblePath, Func<string, string> searchFileKey)
        {
            var alreadyEnvExpanded = Environment.ExpandEnvironmentVariables(possiblePath);
            var envExpanded = DbFileNameUtils.ExpandPath(possiblePath);
            var envExpandedOrDefault = DbFileNameUtils.ExpandAndHandlePathsWithoutExtensions(possiblePath);
            var fileKey = searchFileKey.Invoke(envExpandedOrDefault);
            if (fileKey.IsNotEmpty())
            {
                // Marks a short path when DbFileNameUtils.ExpandPath and plain
                // environment-variable expansion disagree; FormatValue then writes [!Key].
                var isShortPath = !envExpanded.Equals(alreadyEnvExpanded, StringComparison.OrdinalIgnoreCase);
                return new PathToKeySearchResult(fileKey, possiblePath, false, isShortPath);
            }
            return null;
        }
    }
}
