/*
 * Turns executable shortcuts from a package request into manifest applications, each with a visual
 * element and, where needed, the elevation capability and a PSF setup, plus extra desktop shortcut
 * extensions. CollectShortcuts gathers shortcut files from the request and the request's explicit
 * shortcuts, keeping only .exe targets. Execute groups these by target ignoring case and skips
 * targets that are not both in FilesInRequest and in FilesInPackage. It creates one application
 * per target, but only when no application already uses that executable. Other shortcuts of a new
 * application's group that sit under a listed folder become shortcut extensions, and any such use
 * appends one package dependency.
 */
using IWshRuntimeLibrary;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Msix.Package;
using SelraTix.Package;

namespace SelraTix.Msix.Builder
{
    internal class AddShortcutsOperation : IMsixBuildOperation
    {
        private const string StartMenuProgramsSubPath = @"Microsoft\Windows\Start Menu\Programs";
        /// <summary>
        /// Full paths of the machine-wide and per-user Start Menu Programs folders.
        /// GetVisualGroupName tests shortcut paths against these, and Execute tries the
        /// machine-wide one first.
        /// </summary>
        private static readonly string ProgramDataStartMenuProgramsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), StartMenuProgramsSubPath);
        private static readonly string AppDataStartMenuProgramsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StartMenuProgramsSubPath);
        /// <summary>
        /// Folders whose shortcuts, other than the one used to create the application, become
        /// shortcut extensions. It holds the user and common desktops and the user and common
        /// Programs folders, matched by prefix ignoring case.
        /// </summary>
        private static readonly ImmutableList<string> Desktop9Directories = ImmutableList.Create<string>(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), Environment.GetFolderPath(Environment.SpecialFolder.Programs), Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms));

        public void Execute(MsixBuildContext context)
        {
            List<Shortcut> shortcuts = CollectShortcuts(context);

            if (shortcuts.IsEmpty())
                return;

            context.ProgressCallback.SetMessage("Adding shortcuts...");

            // We only support shortcuts to executable files.
            IEnumerable<IGrouping<string, Shortcut>> grouppedShortcuts = shortcuts.GroupBy(shortcut => shortcut.Target, StringComparer.OrdinalIgnoreCase);

            // Set when any group adds a shortcut extension. It is read once after the loop, so the
            // package dependency is appended once per Execute call rather than once per group.
            bool isVFSUsed = false;

            foreach (IGrouping<string, Shortcut> shortcutGroup in grouppedShortcuts)
            {
                string sourceExecPath = shortcutGroup.Key;
                // FilesInRequest is looked up and the elevation check runs with the expanded path,
                // while the unexpanded key still supplies the file name for a new application Id.
                string expandedSourceExecPath = Environment.ExpandEnvironmentVariables(sourceExecPath);

                /* If the target files are not part of the file source request, skip the shortcut.
                 * 
                 * This can happen when one requests to add a shortcut calling a program that is not part of
                 * the package (and therefore installed in the system).
                 * For example when launching installers using PathGuid.
                 */
                if (!context.FilesInRequest.TryGetValue(expandedSourceExecPath, out string executablePathTransformed)
                    || !context.FilesInPackage.Contains(executablePathTransformed))
                {
                    continue;
                }

                // give priority to min arguments count (get shortcut to desktop if available).
                Shortcut shortcutToCreateApp = (from shortcut in shortcutGroup.OrderBy(shortcut => shortcut.Arguments?.Length ?? 0) select shortcut).First();

                // A list copy of the manifest applications; the manifest array is reassigned only
                // after a new application is added.
                var applications = context.Manifest.Applications != null ? context.Manifest.Applications.ToList() : new List<CT_ApplicationsApplication>();
                // When an application for the same package executable already exists, the whole
                // group is left untouched, including its desktop shortcuts.
                CT_ApplicationsApplication application = applications.FirstOrDefault(app => app.Executable.Equals(executablePathTransformed, StringComparison.OrdinalIgnoreCase));

                if (application == null)
                {
                    // The Id comes from the target file name without extension, run through
                    // FormatApplicationId with the manifest. The chosen shortcut's arguments
                    // become Parameters1, or null when empty.
                    application = new CT_ApplicationsApplication()
                    {
                        Id = MsixFormatHelpers.FormatApplicationId(context.Manifest, Path.GetFileNameWithoutExtension(sourceExecPath)),
                        Executable = executablePathTransformed,
                        EntryPoint = "Windows.FullTrustApplication",
                        Parameters1 = MsixFormatHelpers.FormatToNullWhenEmpty(shortcutToCreateApp.Arguments)
                    };

                    applications.Add(application);

                    // find the visual group name from the shortcut path.
                    var shortcutFullPath = Path.Combine(shortcutToCreateApp.Location ?? string.Empty, shortcutToCreateApp.Name);
                    // A shortcut directly in Programs, or outside both roots, gives a null group.
                    // Example: Location ...\Start Menu\Programs\Tools with Name App gives Tools.
                    var visualGroupName = GetVisualGroupName(shortcutFullPath, ProgramDataStartMenuProgramsPath) ??
                            GetVisualGroupName(shortcutFullPath, AppDataStartMenuProgramsPath);

                    var displayName = shortcutToCreateApp.Name;
                    // An empty description falls back to the shortcut name.
                    var description = shortcutToCreateApp.Description.IsNotEmpty() ? shortcutToCreateApp.Description : displayName;

                    MsixVisualElementHandler.AddVisualElement(context, application, displayName, description, visualGroupName, shortcutToCreateApp.Icon, ST_AppListEntry.@default);

                    // Reassigned here so the manifest already holds the new application when the
                    // elevation and PSF helpers below receive the context.
                    context.Manifest.Applications = applications.ToArray();

                    bool requestElevation = MsixHelpers.CheckUACElevation(context, expandedSourceExecPath);
                    if (requestElevation)
                    {
                        // we need to add the 'AllowElevation' capability otherwise the response UAC flag is ignored!
                        MsixHelpers.AddAllowElevationCapability(context.Manifest);
                    }

                    // A PSF application is added only when the shortcut sets a working directory,
                    // which is first converted to its package path.
                    if (shortcutToCreateApp.WorkingDirectory.IsNotEmpty())
                    {
                        string workingDirectory = context.PathConverter.ConvertPathToMsixPath(shortcutToCreateApp.WorkingDirectory);

                        MsixHelpers.AddPsfApplication(context, application, workingDirectory, requestElevation);
                    }

                    // Other shortcuts of the group whose location starts with one of the
                    // Desktop9Directories folders. Shortcuts without a location are excluded
                    // before the prefix test.
                    List<Shortcut> shortcutsToDesktop = (from sh in shortcutGroup where sh != shortcutToCreateApp
                                                         where sh.Location.IsNotEmpty()
                                                         where Desktop9Directories.Any(dir => sh.Location.StartsWith(dir, StringComparison.OrdinalIgnoreCase))
                                                         select sh).ToList();

                    if (shortcutsToDesktop.IsNotEmpty())
                    {
                        // configure desktop shortcut through Special Folder Redirection (VFS folder).
                        isVFSUsed = true;

                        // Existing extension items are kept and the new shortcut extensions are
                        // appended after them.
                        application.Extensions ??= new CT_ApplicationExtensions();

                        var extensions = application.Extensions.Items?.ToList() ?? new List<object>();

                        foreach (Shortcut shortcut in shortcutsToDesktop)
                        {
                            // The shortcut file is the converted location joined with the shortcut
                            // name and given a .lnk extension. The icon points at the target
                            // inside the package through the [{Package}] prefix.
                            var extension = new Extension27()
                            {
                                Category = ST_ExtensionCategory_Desktop7.desktop7Shortcut,
                                Item = new CT_Shortcut
                                {
                                    File = Path.ChangeExtension(Path.Combine(context.PathConverter.ConvertPathToMsixPath(shortcut.Location, true), shortcut.Name), ".lnk"),
                                    Icon = Path.Combine("[{Package}]", context.PathConverter.ConvertPathToMsixPath(shortcut.Target)),
                                    Arguments = MsixFormatHelpers.FormatToNullWhenEmpty(shortcut.Arguments)
                                }
                            };

                            extensions.Add(extension);
                        }

                        application.Extensions.Items = extensions.ToArray();
                    }
                }
            }

            // Appends to any existing dependency items rather than replacing them.
            if (isVFSUsed)
            {
                // A Dependencies element is created when absent, so the concatenation below always
                // has an items array to extend.
                context.Manifest.Dependencies ??= new CT_Dependencies();

                context.Manifest.Dependencies.Items = (context.Manifest.Dependencies.Items ?? new object[0]).Concat(new object[]
                {
                    new CT_DependenciesPackageDependency()
                    {
                        Name = "Microsoft.WindowsAppRuntime.1.5",
                        MinVersion = "5001.178.1908.0",
                        Publisher = "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US"
                    }
                }).ToArray();
            }
        }

        /// <summary>
        /// Builds the list from two sources, in this order: shortcut files in ShortcutsInRequest,
        /// resolved to their targets, and then the request's own Shortcuts. Both sources keep only
        /// targets whose extension is .exe, checked ignoring case.
        /// </summary>
        private static List<Shortcut> CollectShortcuts(MsixBuildContext context)
        {
            var shortcuts = new List<Shortcut>();

            // convert shortcuts into shortcuts with targets.
            foreach (var shortcutPath in context.ShortcutsInRequest)
            {
                string shortcutSourcePath = shortcutPath.Key;

                // An advertised target, when present, wins over the shell target. A shortcut with
                // neither is skipped.
                var advertisedPath = MsixHelpers.GetAdvertisedShortcutTarget(shortcutSourcePath);

                var targetFile = GetShortcutTargetFile(shortcutSourcePath);

                if (advertisedPath.IsEmpty()
                    && (targetFile == null || targetFile.TargetPath.IsEmpty()))
                {
                    continue;
                }

                string targetPath = advertisedPath.IsNotEmpty() ? advertisedPath : targetFile.TargetPath;

                // only executable shortcuts are supported.
                if (".exe".Equals(Path.GetExtension(targetPath), StringComparison.OrdinalIgnoreCase))
                {
                    // Name is the shortcut file name without extension and Location is its folder.
                    // Arguments and working directory come only from the shell shortcut, so they
                    // are null when it could not be read. The icon uses the shortcut's icon
                    // location and falls back to the target itself.
                    var shortcut = new Shortcut()
                    {
                        Name = Path.GetFileNameWithoutExtension(shortcutSourcePath),
                        Target = targetPath,
                        Arguments = targetFile?.Arguments,
                        WorkingDirectory = targetFile?.WorkingDirectory,
                        Location = Path.GetDirectoryName(shortcutSourcePath),
                        Icon = (targetFile != null ? IconSource.FromPath(targetFile.IconLocation) : null) 
                            ?? IconSource.FromPath(targetPath)
                    };

                    shortcuts.Add(shortcut);
                }
            }

            if (context.Request.Shortcuts.IsNotEmpty())
            {
                foreach (var shortcut in context.Request.Shortcuts)
                {
                    // only executable shortcuts are supported.
                    if (".exe".Equals(Path.GetExtension(shortcut.Target), StringComparison.OrdinalIgnoreCase))
                    {
                        shortcuts.Add(shortcut);
                    }
                }
            };

            return shortcuts;
        }

        /// <summary>
        /// Returns the first folder below startMenuProgramsPath on the shortcut path, or null when
        /// the path lies outside it or directly in it. Example: root\Tools\Sub\App splits into
        /// Tools, Sub and App, and returns Tools.
        /// </summary>
        private static string GetVisualGroupName(string shortcutPath, string startMenuProgramsPath)
        {
            if (shortcutPath.StartsWith(startMenuProgramsPath, StringComparison.OrdinalIgnoreCase))
            {
                // extract the sub-folder name related to the shortcut path.
                string[] segments = shortcutPath.Remove(0, startMenuProgramsPath.Length).TrimStart(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);

                if (segments.Length < 2) // at least one folder and then a file name.
                {
                    return null;
                }

                return segments[0]; // first segment = sub-folder name where the shortcut is available.
            }

            return null;
        }

        /// <summary>
        /// Reads the shortcut through the Windows Script Host shell object. IO and access errors
        /// give null, which CollectShortcuts treats as no shell target, while other exceptions
        /// propagate.
        /// </summary>
        private static IWshShortcut GetShortcutTargetFile(string shortcutPath)
        {
            try
            {
                var shell = new WshShell();

                return shell.CreateShortcut(shortcutPath);
            }
            catch (IOException)
            {
                // shortcut error
            }
            catch (UnauthorizedAccessException)
            {
                // permission error
            }

            return null;
        }
    }
}
