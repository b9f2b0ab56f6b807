/*
 * Rewrites absolute Windows paths into the MSIX layout. It finds the longest leading part of a
 * path that equals a well-known folder on the current machine and replaces that part with the
 * folder's virtual name. ConvertPathsInTextToMsixPaths picks rooted paths out of free text, such
 * as a command line, and substitutes each converted path back in. The folder tables are built once
 * from the running system and account, so results depend on the machine the builder runs on.
 */
using SelraTix.Commons;
using SelraTix.Msix.Package;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelraTix.Msix.Builder
{
    public class MsixPathConverter
    {
        /// <summary>
        /// The virtual name used when the matched prefix has no directory part, such as a bare
        /// drive like C:.
        /// </summary>
        private static readonly string RootDrive = "AppVPackageDrive";

        /// <summary>
        /// Folder-to-name table used on every system; keys compare case-insensitively, and a
        /// repeated key keeps its last value.
        /// </summary>
        private static readonly IDictionary<string, string> ToMsixPathX86 = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            [Environment.GetFolderPath(Environment.SpecialFolder.SystemX86)] = "SystemX86",
            [Environment.GetFolderPath(Environment.SpecialFolder.System)] = "System",
            [Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86)] = "ProgramFilesX86",
            [Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86)] = "ProgramFilesCommonX86",
            [Environment.GetFolderPath(Environment.SpecialFolder.Windows)] = "Windows",
            [Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)] = "Common AppData",
            [Environment.GetFolderPath(Environment.SpecialFolder.Programs)] = "Programs",
            [Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms)] = "Common Programs",
            [Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)] = "Desktop",
            [Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory)] = "Desktop",
            [Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)] = "AppData",
            [Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)] = "Local AppData",
            [Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)] = "Profile",
            [Environment.GetFolderPath(Environment.SpecialFolder.Fonts)] = "Fonts",

            [Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "AppData", "LocalLow")] = "LocalAppDataLow",
            [Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "catroot")] = "AppVSystem32Catroot",
            [Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "catroot2")] = "AppVSystem32Catroot2",
            [Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "drivers", "etc")] = "AppVSystems32DriversEtc",
            [Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "driverstore")] = "AppVSystems32Driverstore",
            [Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "logfiles")] = "AppVSystems32Logfiles",
            [Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "spool")] = "AppVSystems32Spool",
        };

        /// <summary>
        /// This table is checked before the x86 table on a 64-bit system, so there the System
        /// folder becomes SystemX64 rather than System.
        /// </summary>
        private static readonly IDictionary<string, string> ToMsixPathX64 = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            [Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)] = "ProgramFilesX64",
            [Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)] = "ProgramFilesCommonX64",
            [Environment.GetFolderPath(Environment.SpecialFolder.System)] = "SystemX64",
        };

        /// <summary>
        /// Tries the whole path first and then drops one trailing component per round, so the
        /// longest matching prefix wins. For example, if the Fonts folder is C:\Windows\Fonts, then
        /// C:\Windows\Fonts\a.ttf becomes VFSDir combined with Fonts\a.ttf. A path that matches
        /// nothing, not even at its drive, comes back unchanged. With forRegistries the result is
        /// [{Name}]\rest instead, and Common Programs is reported as Programs.
        /// </summary>
        public string ConvertPathToMsixPath(string filePath, bool forRegistries = false)
        {
            if (filePath.IsEmpty())
            {
                return filePath;
            }

            var folders = new Stack<string>(filePath.Split(Path.DirectorySeparatorChar));
            var remainingFolders = new List<string>();
            while (folders.IsNotEmpty())
            {
                // A stack enumerates from its top, which is the last path component, so it is
                // reversed to rebuild the prefix in path order.
                var reversedFolders = folders.Reverse();
                var folder = string.Join(Path.DirectorySeparatorChar.ToString(), reversedFolders);
                var matchPath = MatchWithSpecialFolders(folder);
                if (matchPath.IsNotEmpty())
                {
                    // Special folder match. Restore full path from remaining folders.
                    remainingFolders.Reverse();
                    var remainingFolder = string.Join(Path.DirectorySeparatorChar.ToString(), remainingFolders);
                    if (forRegistries)
                    {
                        switch (matchPath)
                        {
                            case "Common Programs":
                                matchPath = "Programs";
                                break;
                        }

                        return $"[{{{matchPath}}}]{Path.DirectorySeparatorChar}{remainingFolder}";
                    }
                    else
                    {
                        return Path.Combine(MsixFormatHelpers.VFSDir, matchPath + Path.DirectorySeparatorChar + remainingFolder);
                    }
                }

                var element = folders.Pop();
                remainingFolders.Add(element);
            }

            return filePath;
        }

        /// <summary>
        /// Each path found is located in the text by its original, unexpanded spelling and replaced
        /// by its converted form. string.Replace changes every occurrence and is case-sensitive.
        /// </summary>
        public string ConvertPathsInTextToMsixPaths(string text, bool forRegistries = false)
        {
            if (text.IsNotEmpty())
            {
                foreach (var path in ExtractPathsFromText(text))
                {
                    var newPath = ConvertPathToMsixPath(path.Value, forRegistries);
                    text = text.Replace(path.Key, newPath);
                }
            }

            return text;
        }

        /// <summary>
        /// Returns a map from each path as written in text to its environment-expanded form. The
        /// text is split into command-line arguments only when the whole text is not one rooted
        /// path, and then each rooted argument is kept.
        /// </summary>
        private IDictionary<string, string> ExtractPathsFromText(string text)
        {
            var paths = new Dictionary<string, string>();
            var expandedText = Environment.ExpandEnvironmentVariables(text);
            if (IsPathValid(expandedText))
            {
                // The whole text is a valid path (would contains '/' which are not valid for path and then
                // would fail to be considered as a whole path)
                paths[text] = expandedText;
                return paths;
            }

            // Try to parse each one by one
            foreach (var path in CommandLineToArg.Convert(text))
            {
                if (IsPathValid(Environment.ExpandEnvironmentVariables(path)))
                {
                    paths[path] = Environment.ExpandEnvironmentVariables(path);
                }
            }

            return paths;
        }

        /// <summary>
        /// A string counts as a path only if it is rooted and contains none of the invalid path
        /// characters.
        /// </summary>
        private bool IsPathValid(string possiblePath)
        {
            return !Path.GetInvalidPathChars().ContainsAtLeastOne(possiblePath) && Path.IsPathRooted(possiblePath);
        }

        /// <summary>
        /// Returns the virtual folder name for an exact folder path, RootDrive for a path with no
        /// directory part, or null otherwise.
        /// </summary>
        private string MatchWithSpecialFolders(string path)
        {
            if (Path.GetDirectoryName(path).IsEmpty())
            {
                return RootDrive;
            }

            if (Environment.Is64BitOperatingSystem)
            {
                return ToMsixPathX64.TryGetValue(path, out var x86Path) ? x86Path : ToMsixPathX86.TryGetValue(path, out var x64Path) ? x64Path : null;
            }
            else
            {
                return ToMsixPathX86.TryGetValue(path, out var x86Path) ? x86Path : null;
            }
        }

    }
}
