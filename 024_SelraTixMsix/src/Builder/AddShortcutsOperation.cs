/*
 * Creates manifest applications from the Start menu shortcuts in the request. Each shortcut is
 * resolved either as an advertised shortcut or through the Windows Script Host shell. Only
 * shortcuts that point at .exe files are kept, and these are grouped by target. For each packaged
 * target that has no application yet, the plainest shortcut supplies the arguments, icon, tile
 * name and Start menu group. When the chosen shortcut has a working directory, a PSF configuration
 * entry is added for the executable's package folder.
 */
using SelraTix.Msix.Package;
using SelraTix.Msix.Psf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace SelraTix.Msix.Builder
{
    internal class AddShortcutsOperation : IMsixBuildOperation
    {
        private static readonly string StartMenuProgramsSubPath = @"Microsoft\Windows\Start Menu\Programs";
        /// <summary>
        /// A shortcut under either of these Start menu roots, machine-wide or per-user, takes a
        /// group name from its first subfolder.
        /// </summary>
        private static readonly string ProgramDataStartMenuProgramsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), StartMenuProgramsSubPath);
        private static readonly string AppDataStartMenuProgramsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StartMenuProgramsSubPath);

        public void Execute(MsixBuildContext context)
        {
            // Grouping ignores case, so shortcuts whose targets differ only in letter case share
            // one application.
            var shortcutsByExecutable = CollectShortcuts(context)
                .GroupBy(shortcut => shortcut.TargetPath, StringComparer.OrdinalIgnoreCase);

            foreach (var shortcuts in shortcutsByExecutable)
            {
                var executablePath = shortcuts.Key;
                // Targets that are not in the request, or were not added to the package, are
                // skipped.
                if (!context.FilesInRequest.TryGetValue(Environment.ExpandEnvironmentVariables(executablePath), out var executabePathTransformed) || !context.FilesInPackage.Contains(executabePathTransformed))
                {
                    continue;
                }

                // Prefers the shortcut with the fewest argument characters, then the shortest
                // name; for example, App.lnk with no arguments beats App Safe Mode.lnk with /safe.
                var bestShortCut = shortcuts
                    .OrderBy(shortcut => shortcut.Args?.Length ?? 0)
                    .ThenBy(shortcut => Path.GetFileNameWithoutExtension(shortcut.Path).Length)
                    .FirstOrDefault();

                var applications = context.Manifest.Applications != null ? context.Manifest.Applications.ToList() : new List<CT_ApplicationsApplication>();
                // An existing application with the same package executable, compared
                // case-insensitively, is reused untouched. Icon and PSF settings are added only
                // for new applications.
                var application = applications.FirstOrDefault(app => app.Executable.Equals(executabePathTransformed, StringComparison.OrdinalIgnoreCase));
                if (application == null)
                {
                    application = new CT_ApplicationsApplication();
                    application.Id = MsixFormatHelpers.FormatApplicationId(context.Manifest, Path.GetFileNameWithoutExtension(executablePath));
                    application.Executable = executabePathTransformed;
                    application.EntryPoint = "Windows.FullTrustApplication";
                    application.Parameters1 = bestShortCut.Args.IsNotEmpty() ? bestShortCut.Args : null;
                    applications.Add(application);

                    // IconLocation has the form path,index, so C:\App\app.ico,2 gives that path
                    // and index 2. An empty location splits into one empty part, so the executable
                    // and index 0 are used instead.
                    var iconLocation = (bestShortCut.IconLocation ?? string.Empty).Split(",".ToCharArray());
                    var iconFilePath = iconLocation[0].IsNotEmpty() ? iconLocation[0] : executablePath;
                    iconFilePath = Environment.ExpandEnvironmentVariables(iconFilePath);
                    var iconIndex = iconLocation.Length > 1 ? iconLocation[1] : "0";

                    // The visual element is added only when the icon file exists on this machine
                    // and the index parses as an integer.
                    if (iconFilePath.IsNotEmpty() && iconIndex.IsNotEmpty() && iconIndex.IsInt() && File.Exists(iconFilePath))
                    {
                        var groupName = GetVisualGroupName(bestShortCut.Path, ProgramDataStartMenuProgramsPath) ?? GetVisualGroupName(bestShortCut.Path, AppDataStartMenuProgramsPath);
                        var shortcutName = Path.GetFileNameWithoutExtension(bestShortCut.Path);
                        MsixVisualElementHandler.AddVisualElement(context, application, shortcutName, shortcutName, groupName, iconFilePath, iconIndex.ToInt(), ST_AppListEntry.@default);
                    }

                    // The list is written back at once, so the lookup for the next group finds
                    // this application.
                    context.Manifest.Applications = applications.ToArray();
                    AddPsfConfig(context, bestShortCut, application);
                }
            }
        }

        private IEnumerable<ShortcutInfo> CollectShortcuts(MsixBuildContext context)
        {
            var result = new List<ShortcutInfo>();
            foreach (var shortcutInRequest in context.ShortcutsInRequest) {
                var shortcutPath = shortcutInRequest.Key;
                var advertisedTargeShortcutTarget = MsixHelpers.GetAdvertisedShortcutTarget(shortcutPath);
                var shortcutTargetFile = GetShortcutTargetFile(shortcutPath);
                // A shortcut is kept when either the advertised target or the link's own target is
                // non-empty. The advertised target wins below, and only .exe targets are
                // collected.
                if (advertisedTargeShortcutTarget.IsEmpty() && (shortcutTargetFile == null || shortcutTargetFile.TargetPath.IsEmpty()))
                {
                    continue;
                }

                var executableTargetPath = advertisedTargeShortcutTarget.IsNotEmpty() ? advertisedTargeShortcutTarget : shortcutTargetFile?.TargetPath;
                if (".exe".Equals(Path.GetExtension(executableTargetPath), StringComparison.OrdinalIgnoreCase)) {
                    result.Add(new ShortcutInfo(shortcutInRequest.Key, executableTargetPath, shortcutTargetFile?.Arguments, shortcutTargetFile?.IconLocation, shortcutTargetFile?.WorkingDirectory));
                }
            }
            return result;
        }

        private string? GetVisualGroupName(string shortcutPath, string startMenuProgramsPath)
        {
            // Example: ...\Start Menu\Programs\Tools\App.lnk gives Tools, while a shortcut placed
            // directly in Programs has only one part and gives null.
            if (shortcutPath.StartsWith(startMenuProgramsPath, StringComparison.OrdinalIgnoreCase))
            {
                var parts = shortcutPath
                    .Remove(0, startMenuProgramsPath.Length)
                    .TrimStart(Path.DirectorySeparatorChar)
                    .Split(Path.DirectorySeparatorChar);
                if (parts.Length < 2)
                {
                    return null;
                }
                return parts[0];
            }
            return null;
        }

        private IWshRuntimeLibrary.IWshShortcut? GetShortcutTargetFile(string shortcutPath)
        {
            try
            {
                // Creates the shell COM object from its CLSID and loads the link file. Only IO and
                // access errors are turned into a null result.
                var shell = (IWshRuntimeLibrary.WshShell)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                return (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutPath);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
            }
            return null;
        }

        private void AddPsfConfig(MsixBuildContext context, ShortcutInfo shortcutInfo, CT_ApplicationsApplication application)
        {
            if (shortcutInfo.WorkingDirectory.IsEmpty())
            {
                return;
            }

            // PSF configurations are kept one per folder of the packaged executable, so
            // applications in the same folder share one config.
            var workingDirectory = Path.GetDirectoryName(application.Executable);
            if (!context.PsfConfigs.TryGetValue(workingDirectory, out PsfConfig config))
            {
                config = new PsfConfig();
                context.PsfConfigs.Add(workingDirectory, config);
            }

            // Each application and each process appear at most once in a config, even if
            // AddPsfConfig runs for them again.
            var psfApplication = config.Applications.FirstOrDefault(app => app.Id.Equals(application.Id));
            if (psfApplication == null)
            {
                // The working directory comes from the shortcut, converted to a package path.
                psfApplication = new PsfApplication()
                {
                    Id = application.Id,
                    Executable = application.Executable,
                    WorkingDirectory = context.PathConverter.ConvertPathToMsixPath(shortcutInfo.WorkingDirectory, false)
                };
                config.Applications.Add(psfApplication);
            }

            string processName = Path.GetFileNameWithoutExtension(application.Executable);
            // The base name is regex-escaped, so my.app becomes my\.app, and the same escaped form
            // is compared when looking for an existing entry.
            processName = Regex.Escape(processName);
            var psfProcess = config.Processes.FirstOrDefault(proc => proc.Executable.Equals(processName));
            if (psfProcess == null)
            {
                psfProcess = new PsfProcess()
                {
                    Executable = processName
                };
                config.Processes.Add(psfProcess);
            }
        }

        /// <summary>
        /// Immutable record of one shortcut: the link file path, its executable target, and the
        /// optional settings read from the link.
        /// </summary>
        private class ShortcutInfo
        {
            internal ShortcutInfo(string path, string targetPath, string? args, string? iconLocation, string? workingDirectory)
            {
                Path = path;
                TargetPath = targetPath;
                Args = args;
                IconLocation = iconLocation;
                WorkingDirectory = workingDirectory;
            }

            internal string Path { get; }

            internal string TargetPath { get; }

            internal string? Args { get; }

            internal string? IconLocation { get; }

            internal string? WorkingDirectory { get; }
        }
    }
}
