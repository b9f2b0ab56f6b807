/*
 * Finds lookup keys for file and directory paths that are embedded in free text, such as a command
 * line, by calling lookup callbacks supplied by the caller. Search cuts the text into pieces that
 * each start at the system drive root or at %SystemRoot. It tries each whole piece as a directory
 * or a file. When neither matches, it tests prefixes of the piece cut at separator characters and
 * keeps the longest hit. FindDirectoryKey and FindFileKey wrap the callbacks and build each
 * PathToKeySearchResult, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SelraTix.Commons;

namespace SelraTix.Msi.Builder
{
    internal class PathToKeySearchService
    {
        private static readonly IReadOnlyCollection<char> FilePathSeperators = new List<char> {' ', '\\', ',', '/', ':', '?', '*', '"', '|', '<', '>'}.AsReadOnly();
        private const string RootDriveEnvVar = "%SystemRoot";

        /// <summary>
        /// Returns at most one result per piece, in the order the pieces were collected, or an
        /// empty list for empty text. searchFileKey is invoked directly and must not be null; a
        /// null searchDirectoryKey only disables directory matches.
        /// </summary>
        public IEnumerable<PathToKeySearchResult> Search(string text, Func<string, string> searchFileKey, Func<string, string> searchDirectoryKey = null)
        {
            var result = new List<PathToKeySearchResult>();
            var rootDir = Path.GetPathRoot(Path.SystemDirectory).ToLower();

            if (text.IsNotEmpty())
            {
                var searchableTexts = new List<string>();
                if (text.Contains(rootDir, StringComparison.OrdinalIgnoreCase))
                {
                    // Text before the first root is dropped, and the lookahead split keeps the
                    // root at the start of each piece: "run c:\a.exe c:\b.dll" gives "c:\a.exe "
                    // and "c:\b.dll" once the empty leading piece is filtered out.
                    var index = text.IndexOf(rootDir, StringComparison.OrdinalIgnoreCase);
                    text = text.Substring(index);
                    searchableTexts.AddRange(
                        Regex.Split(text, "(?=" + Regex.Escape(rootDir) + ")", RegexOptions.IgnoreCase).Where(s => s.IsNotEmpty()));
                }

                if (text.Contains(RootDriveEnvVar, StringComparison.OrdinalIgnoreCase))
                {
                    var index = text.IndexOf(RootDriveEnvVar, StringComparison.OrdinalIgnoreCase);
                    text = text.Substring(index);
                    searchableTexts.AddRange(
                        Regex.Split(text, "(?=" + Regex.Escape(RootDriveEnvVar) + ")", RegexOptions.IgnoreCase).Where(s => s.IsNotEmpty()));
                }

                if (searchableTexts.IsNotEmpty())
                {
                    foreach (var searchableText in searchableTexts)
                    {
                        var searchable = searchableText.Trim();
                        while (searchable.EndsWith("\""))
                        {
                            searchable = searchable.TrimEnd('"').Trim();
                        }

                        // Both lookups run up front, but a directory hit is used only when the
                        // piece ends in a backslash; otherwise a whole-piece file hit is taken.
                        var dirResult = FindDirectoryKey(searchable, searchDirectoryKey);
                        var fileResult = FindFileKey(searchable, searchFileKey);

                        if (dirResult != null && searchable.EndsWith("\\"))
                        {
                            result.Add(dirResult);
                        }
                        else if (fileResult != null)
                        {
                            result.Add(fileResult);
                        }
                        else
                        {
                            // Fallback for pieces that carry trailing arguments or text: the
                            // longest directory prefix and the longest file prefix are found
                            // separately, and the longer of the two is kept.
                            var searchTextResults = new List<PathToKeySearchResult>();

                            var prefixDirResult = SearchDirKeyBySeperator(searchable, searchDirectoryKey);
                            if (prefixDirResult != null)
                            {
                                searchTextResults.Add(prefixDirResult);
                            }

                            // Each separator yields its own longest matching prefix, and the
                            // longest across all separators wins; for c:\Program Files\x.exe /s
                            // the space split tests c:\Program, then c:\Program Files\x.exe, then
                            // the whole piece.
                            var prefixFileResult = FilePathSeperators.Select(sep => SearchFileKeyBySeperator(searchable, sep, searchFileKey))
                                .Where(result => result != null)
                                .OrderByDescending(result => result.Path.Length)
                                .FirstOrDefault();
                            if (prefixFileResult != null)
                            {
                                searchTextResults.Add(prefixFileResult);
                            }

                            // On equal lengths the directory result is kept, because
                            // OrderByDescending is stable and that result was added first.
                            var longestResult = searchTextResults.OrderByDescending(result => result.Path.Length).FirstOrDefault();
                            if (longestResult != null)
                            {
                                result.Add(longestResult);
                            }
                        }

                    }
                }
                else
                {
                    // With no root or %SystemRoot segment, the whole text is tried only as a
                    // directory.
                    var dirResult = FindDirectoryKey(text, searchDirectoryKey);
                    if (dirResult != null)
                    {
                        result.Add(dirResult);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds prefixes one separator-delimited field at a time and tests only those ending in a
        /// backslash, returning the last hit, which is the longest: c:\app\bin\tool.exe -x tests
        /// c:\, c:\app\ and c:\app\bin\.
        /// </summary>
        private PathToKeySearchResult SearchDirKeyBySeperator(string textWithRootDrive, Func<string, string> searchDirectoryKey)
        {
            var result = new List<PathToKeySearchResult>();
            var nextTestFields = textWithRootDrive.Split(Path.DirectorySeparatorChar);
            var buildingString = string.Empty;
            foreach (var nextField in nextTestFields)
            {
                buildingString += nextField;
                // No separator is added after the final field, so the whole piece is tested as a
                // directory only when it already ends in a backslash.
                if (buildingString != textWithRootDrive)
                {
                    buildingString += Path.DirectorySeparatorChar;
                }
                var nextTestDir = buildingString.Trim();
                while (nextTestDir.EndsWith("\""))
                {
                    nextTestDir = nextTestDir.TrimEnd('"').Trim();
                }
                if (nextTestDir.EndsWith("\\"))
                {
                    var dirResult = FindDirectoryKey(nextTestDir, searchDirectoryKey);
                    if (dirResult != null)
                    {
                        result.Add(dirResult);
                    }
                }
            }
            return result.LastOrDefault();
        }
        private PathToKeySearchResult SearchFileKeyBySeperator(string textWithRootDrive, char seperator, Func<string, string> searchFileKey)
        {
            var result = new List<PathToKeySearchResult>();
            var nextTestFields = textWithRootDrive.Split(seperator);
            var buildingString = string.Empty;
            foreach (var nextField in nextTestFields)
            {
                if (buildingString.IsNotEmpty())
                {
                    buildingString += seperator;
                }
                buildingString += nextField;
                var nextTestfile = buildingString.Trim();
                while (nextTestfile.EndsWith("\""))
                {
                    nextTestfile = nextTestfile.TrimEnd('"').Trim();
                }
                var fileResult = FindFileKey(nextTestfile, searchFileKey);
                if (fileResult != null)
                {
                    result.Add(fileResult);
                }
            }
            return result.LastOrDefault();
        }

        private PathToKeySearchResult FindDirectoryKey(string possiblePath, Func<string, string> searchDirectoryKey)
        {
            var expandedPath = DbFileNameUtils.ExpandPath(possiblePath);
            // Only paths that ExpandPath leaves unchanged, ignoring case, are offered to the
            // directory callback; text that expands to something else never produces a directory
            // result.
            if (possiblePath.Equals(expandedPath, StringComparison.OrdinalIgnoreCase))
            {
                var key = searchDirectoryKey?.Invoke(possiblePath);
                if (key.IsNotEmpty())
                {
                    return new PathToKeySearchResult(key, possiblePath, true, false);
                }
            }

            return null;
        }

        private PathToKeySearchResult FindFileKey(string possiblePath, Func<string, string> searchFileKey)
        {
            var envExpandedPath = Environment.ExpandEnvironmentVariables(possiblePath);
            var expandedPath = DbFileNameUtils.ExpandPath(possiblePath);
			var pathToSearch = DbFileNameUtils.ExpandAndHandlePathsWithoutExtensions(possiblePath);
			var key = searchFileKey(pathToSearch);
            if (key.IsNotEmpty())
            {
                // True when DbFileNameUtils.ExpandPath gives a different string from plain
                // environment-variable expansion, ignoring case. The stored path is still the
                // unexpanded possiblePath.
                var isExpandedPath = !expandedPath.Equals(envExpandedPath, StringComparison.OrdinalIgnoreCase);
                return new PathToKeySearchResult(key, possiblePath, false, isExpandedPath);
            }

            return null;
        }
    }
}
