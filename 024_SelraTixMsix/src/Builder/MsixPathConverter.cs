/*
 * Rewrites absolute local paths into MSIX virtual-file-system form, or into a bracketed folder
 * token for registry data. It does this by finding the longest leading part of the path that
 * equals a known special folder on this machine. The static tables map folder names to local paths
 * and are inverted once for lookup; on a 64-bit OS the x64 names are tried before the x86 ones.
 * ConvertPathsInTextToMsixPaths finds rooted paths in free text, either the whole string or its
 * command-line arguments, and replaces each with its converted form.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using SelraTix.Tpw;
using SelraTix.Commons;
using SelraTix.Msix.Package;

namespace SelraTix.Msix.Builder
{
    public class MsixPathConverter
    {
        /// <summary>
        /// Example on a 64-bit OS where ProgramFiles is "C:\Program Files": for "C:\Program
        /// Files\App\a.exe", the full path and "C:\Program Files\App" fail, and "C:\Program Files"
        /// matches ProgramFilesX64. The popped segments reverse to "App\a.exe", giving VFSDir
        /// combined with "ProgramFilesX64\App\a.exe", or "[{ProgramFilesX64}]\App\a.exe" for
        /// registries. A path equal to the folder itself leaves no remainder and ends in a
        /// separator.
        /// </summary>
        public string ConvertPathToMsixPath(string filePath, bool forRegistries = false)
        {
            if (filePath.IsEmpty())
                return filePath;


            var byPath = new Stack<string>(filePath.Split(Path.DirectorySeparatorChar));
            var skippedPath = new List<string>();
            while (byPath.IsNotEmpty())
            {
                // Enumerating a stack yields the last-pushed segment first, so Reverse restores
                // the original order. The first pass tests the whole path and each pop drops its
                // last segment, so the longest matching prefix wins.
                var subPath = string.Join(Path.DirectorySeparatorChar.ToString(), byPath.Reverse());
                var matchedSpecialFolder = MatchWithSpecialFolders(subPath);
                if (matchedSpecialFolder.IsNotEmpty())
                {
                    skippedPath.Reverse();
                    var leftOverPath = string.Join(Path.DirectorySeparatorChar.ToString(), skippedPath);
                    return forRegistries
                        ? $"[{{{matchedSpecialFolder}}}]{Path.DirectorySeparatorChar}{leftOverPath}" 
                        : Path.Combine(MsixFormatHelpers.VFSDir, $"{matchedSpecialFolder}{Path.DirectorySeparatorChar}{leftOverPath}");
                }
                var skippedFolder = byPath.Pop();
                skippedPath.Add(skippedFolder);
            }

            // No prefix matched a known folder, so the path comes back unchanged.
            return filePath;
        }

        public string ConvertPathsInTextToMsixPaths(string text, bool forRegistries = false)
        {
            if (text.IsNotEmpty())
            {
                foreach (var possibleFile in ExtractPathsFromText(text))
                {
                    var msixPath = ConvertPathToMsixPath(possibleFile.Value, forRegistries);
                    // Keys are the exact substrings found, so Replace swaps every occurrence of
                    // that raw text, including any unexpanded environment variables, for the
                    // converted path.
                    text = text.Replace(possibleFile.Key, msixPath);
                }
            }
            return text;
        }
        /// <summary>
        /// The whole string is tried first after environment-variable expansion, so a single path
        /// containing spaces stays intact. Only if that is not a rooted path is the text split into
        /// command-line arguments, each rooted one being kept; duplicate arguments collapse into
        /// one dictionary entry.
        /// </summary>
        private IDictionary<string, string> ExtractPathsFromText(string text)
        {
            var paths = new Dictionary<string,string>();

            var expandedText = Environment.ExpandEnvironmentVariables(text);
            if (IsPathValid(expandedText))
            {
                paths[text] = expandedText;
                return paths;
            }

            foreach (var arg in CommandLineToArg.Convert(text))
            {
                if (IsPathValid(arg))
                    paths[arg] = Environment.ExpandEnvironmentVariables(arg);

            }
            return paths;
        }
        private bool IsPathValid(string possiblePath) => 
            (!Path.GetInvalidPathChars().ContainsAtLeastOne(possiblePath)) && Path.IsPathRooted(possiblePath);

        /// <summary>
        /// Static initializers run in textual order, so RootDrive must precede ToFilePathX86, and
        /// the forward tables must precede the reversed ones built from them. For a system
        /// directory on drive C, GetPathRoot gives "C:\" and the trim leaves "C:", which equals the
        /// first segment of any path on that drive.
        /// </summary>
        private static readonly string RootDrive = Path.GetPathRoot(Environment.SystemDirectory).Trim(Path.DirectorySeparatorChar);

        private static readonly IDictionary<string, string> ToFilePathX86 = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
                { "AppVPackageDrive", RootDrive },

                // Configure Folders
                { "SystemX86", Environment.GetFolderPath(Environment.SpecialFolder.SystemX86 ) },
                { "System", Environment.GetFolderPath(Environment.SpecialFolder.System ) },
                { "ProgramFilesX86", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) },
                { "ProgramFilesCommonX86", Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86) },
                { "Windows", Environment.GetFolderPath(Environment.SpecialFolder.Windows) },
                { "Common AppData", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) },
                { "Common Programs", Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms) },
                { "AppData", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) },

                { "AppVSystem32Catroot", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "catroot") },
                { "AppVSystem32Catroot2", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "catroot2") },
                { "AppVSystems32DriversEtc", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "drivers", "etc") },
                { "AppVSystems32Driverstore", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "driverstore") },
                { "AppVSystems32Logfiles", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "logfiles") },
                { "AppVSystems32Spool", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "spool") },

                { "Local AppData", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) },
                { "LocalAppDataLow", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "AppData", "LocalLow") },
                { "Profile", Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) },
                { "Fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts) },

        };
        private static readonly IDictionary<string, string> ToFilePathX64 = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
                { "ProgramFilesX64", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) },
                { "ProgramFilesCommonX64", Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) },
                { "SystemX64", Environment.GetFolderPath(Environment.SpecialFolder.System) }
        };
        /// <summary>
        /// Reversed copies of the tables, mapping a local path back to its folder name.
        /// Where two x86 entries resolve to the same path, ignoring case, the first listed name is
        /// kept; no two entries in the x64 table may resolve to the same path.
        /// </summary>
        private static readonly IDictionary<string, string> ToMsixPathX86 = ToFilePathX86.GroupBy(val => val.Value, StringComparer.OrdinalIgnoreCase).ToDictionary(grp => grp.Key, grp => grp.First().Key, StringComparer.OrdinalIgnoreCase);
        private static readonly IDictionary<string, string> ToMsixPathX64 = ToFilePathX64.ToDictionary(val => val.Value, val => val.Key, StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Returns the folder name whose local path equals the given path, ignoring case, or null.
        /// On a 64-bit OS the x64 table wins, so the system directory, present in both tables, maps
        /// to SystemX64 there rather than System.
        /// </summary>
        private string MatchWithSpecialFolders(string path)
        {
            if(Environment.Is64BitOperatingSystem)
                return ToMsixPathX64.TryGetValue(path, out string x64) ? x64 : ToMsixPathX86.TryGetValue(path, out string x86) ? x86 : null;
            else
                return ToMsixPathX86.TryGetValue(path, out string value) ? value : default;
        }
    }
}
