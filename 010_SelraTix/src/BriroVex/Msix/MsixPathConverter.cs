/*
 * Rewrites absolute paths that lie under known Windows folders into MSIX form:
 * VFS\<FolderName>\rest for files, or [{FolderName}]\rest for registry values. The folder tables
 * are read from the current machine when the type is first used and inverted into path-to-name
 * lookups. ConvertPathToMsixPath tries the whole path first and then ever shorter prefixes, so the
 * deepest known folder wins. ConvertPathsInTextToMsixPaths finds the path-like parts of a text and
 * replaces each with its converted form.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;
using static System.Environment;
using SelraTix.Commons;
using SelraTix.Tpw;

namespace BriroVex.Msix
{
    public class MsixPathConverter
    {
        /// <summary>
        /// The system drive root without its trailing separator, so C:\ becomes C: and equals the
        /// first segment after splitting C:\foo on separators.
        /// </summary>
        private static readonly string RootDrive = Path.GetPathRoot(SystemDirectory).Trim(Path.DirectorySeparatorChar);
        /// <summary>
        /// Names are matched case-insensitively. Several entries lie inside the System folder, and
        /// the prefix walk tells them apart by reaching the deeper folder first, so
        /// System32\catroot maps to AppVSystem32Catroot rather than System.
        /// </summary>
        private static readonly IDictionary<string, string> ToFilePathX86 = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["AppVPackageDrive"] = RootDrive,
            ["SystemX86"] = GetFolderPath(SpecialFolder.SystemX86),
            ["System"] = GetFolderPath(SpecialFolder.System),

            ["ProgramFilesX86"] = GetFolderPath(SpecialFolder.ProgramFilesX86),
            ["ProgramFilesCommonX86"] = GetFolderPath(SpecialFolder.CommonProgramFilesX86),

            ["Windows"] = GetFolderPath(SpecialFolder.Windows),

            ["Common AppData"] = GetFolderPath(SpecialFolder.CommonApplicationData),
            ["Common Programs"] = GetFolderPath(SpecialFolder.CommonPrograms),

            ["AppData"] = GetFolderPath(SpecialFolder.ApplicationData),


            ["AppVSystem32Catroot"] = Path.Combine(GetFolderPath(SpecialFolder.System), "catroot"),
            ["AppVSystem32Catroot2"] = Path.Combine(GetFolderPath(SpecialFolder.System), "catroot2"),
            ["AppVSystems32DriversEtc"] = Path.Combine(GetFolderPath(SpecialFolder.System), "drivers", "etc"),
            ["AppVSystems32Driverstore"] = Path.Combine(GetFolderPath(SpecialFolder.System), "driverstore"),
            ["AppVSystems32Logfiles"] = Path.Combine(GetFolderPath(SpecialFolder.System), "logfiles"),
            ["AppVSystems32Spool"] = Path.Combine(GetFolderPath(SpecialFolder.System), "spool"),

            ["Local AppData"] = GetFolderPath(SpecialFolder.LocalApplicationData),
            ["LocalAppDataLow"] = Path.Combine(GetFolderPath(SpecialFolder.UserProfile), "AppData", "LocalLow"),

            ["Profile"] = GetFolderPath(SpecialFolder.UserProfile),
            ["Fonts"] = GetFolderPath(SpecialFolder.Fonts)
        };
        
        /// <summary>
        /// Consulted before the X86 map on a 64-bit OS, so the System folder maps to SystemX64
        /// there.
        /// </summary>
        private static readonly IDictionary<string, string> ToFilePathX64 = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["ProgramFilesX64"] = GetFolderPath(SpecialFolder.ProgramFiles),
            ["ProgramFilesCommonX64"] = GetFolderPath(SpecialFolder.CommonProgramFiles),
            ["SystemX64"] = GetFolderPath(SpecialFolder.System)
        };

        /// <summary>
        /// Inverted maps for path-to-name lookup. When two folders in the X86 map resolve to the
        /// same path, for example SystemX86 and System on a 32-bit system, the first name listed wins.
        /// </summary>
        private static readonly IDictionary<string, string> ToMsixPathX86 = ToFilePathX86.GroupBy(val => val.Value, StringComparer.OrdinalIgnoreCase).ToDictionary(group => group.Key, group => group.First().Key, StringComparer.OrdinalIgnoreCase);
        private static readonly IDictionary<string, string> ToMsixPathX64 = ToFilePathX64.ToDictionary(val => val.Value, val => val.Key, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Returns the input unchanged when it is empty or lies under no known folder.
        /// </summary>
        public string ConvertPathToMsixPath(string filePath, bool forRegistries = false)
        {
            if (filePath.IsEmpty())
            {
                return filePath;
            }

            // The stack's top is the last segment; enumerating it and reversing gives the segments
            // in path order, so each pass joins the current prefix.
            var fileParts = new Stack<string>(filePath.Split(Path.DirectorySeparatorChar));
            var reversedParts = new List<string>();

            while (fileParts.IsNotEmpty())
            {
                // Matching compares whole strings, so a prefix with a trailing separator or
                // forward slashes matches no folder.
                var matchingPathToCheck = string.Join(Path.DirectorySeparatorChar.ToString(), fileParts.Reverse());
                var transformedFilePath = MatchWithSpecialFolders(matchingPathToCheck);

                if (transformedFilePath.IsNotEmpty())
                {
                    // Removed segments were collected last-first, and List.Reverse flips them in
                    // place back into path order.
                    reversedParts.Reverse();
                    var pathAfterMatching = string.Join(Path.DirectorySeparatorChar.ToString(), reversedParts);

                    // Example, where Fonts is C:\Windows\Fonts: C:\Windows\Fonts\a.ttf fails as a
                    // whole, then C:\Windows\Fonts matches, giving VFS\Fonts\a.ttf, or
                    // [{Fonts}]\a.ttf for registries. A path equal to the folder itself ends with
                    // a trailing separator.
                    return forRegistries
                        ? "[{" + transformedFilePath + "}]" + Path.DirectorySeparatorChar + pathAfterMatching
                        : Path.Combine("VFS", transformedFilePath + Path.DirectorySeparatorChar + pathAfterMatching);
                }

                var lastPart = fileParts.Pop();
                reversedParts.Add(lastPart);
            }

            return filePath;
        }

        /// <summary>
        /// Each detected path's original text is replaced everywhere it occurs by the converted
        /// form of its expanded value, so a path under no known folder is still replaced by its
        /// expanded text.
        /// </summary>
        public string ConvertPathsInTextToMsixPaths(string text, bool forRegistries = false)
        {
            if (text.IsNotEmpty())
            {
                var possibleFilePaths = ExtractPathsFromText(text);
                foreach (var possibleFilePathKv in possibleFilePaths)
                {
                    var transformedPath = ConvertPathToMsixPath(possibleFilePathKv.Value, forRegistries);
                    text = text.Replace(possibleFilePathKv.Key, transformedPath);
                }
            }

            return text;
        }

        /// <summary>
        /// Maps original text to expanded text. If the whole text is a rooted path after expansion,
        /// that is the only entry; otherwise each tokenized argument that is itself a rooted path
        /// is added.
        /// </summary>
        private IDictionary<string, string> ExtractPathsFromText(string text)
        {
            var possiblePaths = new Dictionary<string, string>();

            // Check if the entire string is a path
            var expandedText = ExpandEnvironmentVariables(text);
            if (IsPathValid(expandedText))
            {
                possiblePaths[text] = expandedText;
                return possiblePaths;
            }

            // If it's not, assume the first text of the arguments is the executable
            var splitedText = CommandLineToArg.Convert(text);
            foreach (var possiblePath in splitedText)
            {
                if (IsPathValid(possiblePath))
                {
                    possiblePaths[possiblePath] = ExpandEnvironmentVariables(possiblePath);
                }
            }
            return possiblePaths;
        }

        private bool IsPathValid(string possiblePath)
        {
            // Rooted follows Path.IsPathRooted, so C:\x, \x and C:x all count.
            return !Path.GetInvalidPathChars().ContainsAtLeastOne(possiblePath) && Path.IsPathRooted(possiblePath);
        }

        private string MatchWithSpecialFolders(string path)
        {
            // Exact, case-insensitive lookup of a whole path; on a 64-bit OS the X64 names take
            // precedence over the X86 ones.
            if (Is64BitOperatingSystem)
            {
                if (ToMsixPathX64.TryGetValue(path, out var pathX64))
                {
                    return pathX64;
                }
                if (ToMsixPathX86.TryGetValue(path, out var pathX86))
                {
                    return pathX86;
                }
                return null;
            }
            else
            {
                return ToMsixPathX86.TryGetValue(path, out var pathX86)
                    ? pathX86
                    : null;
            }
        }
    }
}
