/*
 * Turns shortcuts found in the request into MSIX application entries. CollectShortcuts resolves
 * each shortcut to a target, preferring an advertised MSI target over the one read through Windows
 * Script Host, and keeps only .exe targets. Execute groups them by target and skips targets not
 * copied into the package. For each remaining target with no application yet, it picks one
 * shortcut and creates an application with a unique ID and that shortcut's arguments, plus a
 * visual element grouped by Start Menu folder when a usable icon is found.
 */
using SelraTix.Commons;
using IWshRuntimeLibrary;
using SelraTix.Database;
using SelraTix.Msix.Package;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BriroVex.Msix
{
    class AddShortcutsOperation : IMsixBuildOperation
    {
        /// <summary>
        /// Path is the .lnk file, used for the display name and group; Args and IconLocation come
        /// from the link itself and may be null.
        /// </summary>
        private class ShortcutInfo
        {
            public ShortcutInfo(string path, string targetPath, string args, string iconLocation)
            {
                Path = path;
                TargetPath = targetPath;
                Args = args;
                IconLocation = iconLocation;
            }

            public string Path { get; }
            
            public string TargetPath { get; }
            
            public string Args { get; }
            
            public string IconLocation { get; }
        }

        private static readonly string StartMenuProgramsSubPath = @"Microsoft\Windows\Start Menu\Programs";
        private static readonly string ProgramDataStartMenuProgramsPath =  Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), StartMenuProgramsSubPath);
        private static readonly string AppDataStartMenuProgramsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StartMenuProgramsSubPath);

        public void Execute(MsixBuildContext context)
        {
            // Grouping ignores case, so links to the same executable spelled differently yield one
            // application.
            var shortcutGroups = CollectShortcuts(context).GroupBy(shortcut => shortcut.TargetPath, StringComparer.OrdinalIgnoreCase);
            foreach (var shortcutGroup in shortcutGroups)
            {
                var targetPath = shortcutGroup.Key;
                var expandedPath = Environment.ExpandEnvironmentVariables(targetPath);
                string transformedPath;
                // The expanded path must map to a package path, and that path must really be in
                // the package; otherwise the whole group is dropped.
                if (! context.FilesInRequest.TryGetValue(expandedPath, out transformedPath) ||
                    !context.FilesInPackage.Contains(transformedPath))
                {
                    continue;
                }

                // The shortcut with the fewest argument characters wins, then the shortest file
                // name; e.g. "App.lnk" without arguments beats "App Safe.lnk" with "/safe".
                var shortcut = shortcutGroup.OrderBy(info => info.Args?.Length ?? 0)
                    .ThenBy(info => Path.GetFileNameWithoutExtension(info.Path).Length).First();

                var applicationList = context.Manifest.Applications != null ? context.Manifest.Applications.ToList() : new List<CT_ApplicationsApplication>();
                var application = applicationList.FirstOrDefault(app => app.Executable.Equals(transformedPath, StringComparison.OrdinalIgnoreCase));
                // If an application for this executable already exists, this group adds nothing to
                // it, not even its icon or arguments.
                if (application == null)
                {
                    application = new CT_ApplicationsApplication();
                    var applicationIdBase = MsixUtils.FormatApplicationId(Path.GetFileNameWithoutExtension(targetPath));
                    application.Id = applicationIdBase;
                    // Appends 2, 3, ... to the base ID until it is unique ignoring case; e.g. with
                    // "App" taken the ID becomes "App2".
                    for (var idSuffix = 2; applicationList.Any(app => string.Equals(app.Id, application.Id, StringComparison.OrdinalIgnoreCase)); idSuffix++)
                        application.Id = applicationIdBase + idSuffix;
                    application.Executable = transformedPath;
                    application.EntryPoint = "Windows.FullTrustApplication";
                    application.Parameters1 = shortcut.Args.IsNotEmpty() ? shortcut.Args : null;

                    applicationList.Add(application);

                    // "shell32.dll,4" gives file shell32.dll and index 4; an empty file part falls
                    // back to the target itself and a missing index to "0".
                    var iconLocationSplit = (shortcut.IconLocation ?? string.Empty).Split(",".ToCharArray());
                    var iconFile = iconLocationSplit[0].IsNotEmpty() ? iconLocationSplit[0] : expandedPath;
                    iconFile = Environment.ExpandEnvironmentVariables(iconFile);
                    var iconIndex = iconLocationSplit.Length > 1 ? iconLocationSplit[1] : "0";

                    // Without an existing icon file and an integer index, the application gets no
                    // visual element.
                    if (iconFile.IsNotEmpty() && iconIndex.IsNotEmpty() && iconIndex.IsInt() && File.Exists(iconFile))
                    {
                        var groupKey = GetVisualGroupName(shortcut.Path, ProgramDataStartMenuProgramsPath) ?? GetVisualGroupName(shortcut.Path, AppDataStartMenuProgramsPath);

                        var displayNameWithoutExtension = Path.GetFileNameWithoutExtension(shortcut.Path);

                        MsixVisualElementHandler.AddVisualElement(context, application, displayNameWithoutExtension, displayNameWithoutExtension, groupKey, iconFile, iconIndex.ToInt(), ST_AppListEntry.@default);
                    }

                   

                    context.Manifest.Applications = applicationList.ToArray();
                }
            }
        }

        private IEnumerable<ShortcutInfo> CollectShortcuts(MsixBuildContext context)
        {
            var shortcutList = new List<ShortcutInfo>();
            foreach (var kvp in context.ShortcutsInRequest)
            {
                var shortcutPath = kvp.Key;
                var advTargetPath = MsiDatabaseUtils.GetAdvertisedShortcutTarget(shortcutPath);
                var targetFile = GetShortcutTargetFile(shortcutPath);
                // A shortcut is kept if either source yields a target.
                if (string.IsNullOrEmpty(advTargetPath) && (targetFile == null || string.IsNullOrEmpty(targetFile.TargetPath)))
                {
                    // Neither an advertised shortcut or a "regular" one
                    continue;
                }

                // The advertised target wins, while arguments and icon still come from the WSH
                // read and are null if that read failed.
                var shortcutTarget = advTargetPath.IsNotEmpty() ? advTargetPath : targetFile != null ? targetFile.TargetPath : null;

                if (".exe".Equals(Path.GetExtension(shortcutTarget), StringComparison.OrdinalIgnoreCase))
                {
                    shortcutList.Add(new ShortcutInfo(kvp.Key, shortcutTarget, targetFile?.Arguments, targetFile?.IconLocation));
                }
            }

            return shortcutList;
        }

        private string GetVisualGroupName(string shortcutPath, string startMenuProgramsPath)
        {
            if (shortcutPath.StartsWith(startMenuProgramsPath, StringComparison.OrdinalIgnoreCase))
            {
                // "...\Programs\Tools\App.lnk" splits into ["Tools", "App.lnk"] and returns
                // "Tools"; a link directly in Programs gives one element and null, and deeper
                // links still return only the top folder.
                var start = shortcutPath.Remove(0, startMenuProgramsPath.Length).TrimStart(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);
                if (start.Length < 2)
                    return null;

                return start[0];
            }

            return null;
        }

        private IWshShortcut GetShortcutTargetFile(string shortcutPath)
        {
            try
            {
                var shell = new WshShell();
                // Only IO and access errors become null; any other exception reaches Execute.
                return (IWshShortcut)shell.CreateShortcut(shortcutPath);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
            }

            return null;
        }
    }
}
