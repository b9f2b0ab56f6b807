/*
 * Helpers for building an MSIX package from a MsixBuildContext. They map platform and capability
 * enums onto manifest types, split command lines into a packaged executable and its arguments,
 * resolve advertised MSI shortcuts, and register applications in the PSF configuration. Command
 * parsing first treats the first parsed argument as the executable, and falls back to a
 * path-walking search if that fails. Either way, a candidate counts only if its expanded path is a
 * key of FilesInRequest whose value is also in FilesInPackage. GetApplicationWorkingDirectory
 * reads the entries that AddPsfApplication writes into the shared context.PsfConfig.
 */
using SelraTix.Commons;
using SelraTix.Msix.Package;
using SelraTix.Msix.Psf;
using PeNet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Microsoft.Deployment.WindowsInstaller;

namespace SelraTix.Msix.Builder
{
    internal static class MsixHelpers
    {
        /// <summary>
        /// Lookup from the request's platform enum to the manifest architecture value, with one
        /// entry per listed platform.
        /// </summary>
        private static readonly IReadOnlyDictionary<SelraTix.Package.Platform, ST_Architecture_v2> ArchitectureMapping = new ReadOnlyDictionary<SelraTix.Package.Platform, ST_Architecture_v2>(new Dictionary<SelraTix.Package.Platform, ST_Architecture_v2>
        {
            [SelraTix.Package.Platform.X86] = ST_Architecture_v2.x86,
            [SelraTix.Package.Platform.X64] = ST_Architecture_v2.x64,
            [SelraTix.Package.Platform.Arm] = ST_Architecture_v2.arm,
            [SelraTix.Package.Platform.Arm64] = ST_Architecture_v2.arm64,
            [SelraTix.Package.Platform.Neutral] = ST_Architecture_v2.neutral
        });

        /// <summary>
        /// A platform missing from ArchitectureMapping yields x86 instead of throwing.
        /// </summary>
        internal static ST_Architecture_v2 ConvertArchitecture(SelraTix.Package.Platform architecture)
            => ArchitectureMapping.TryGetValue(architecture, out var msixArchitecture) ? msixArchitecture : ST_Architecture_v2.x86;

        /// <summary>
        /// Returns the argument part of command once the executable is removed, or null if only
        /// spaces remain. Both inputs are first rewritten with the same path converter, so the
        /// executable text can be found inside the converted command.
        /// </summary>
        internal static string ExtractCommandArgs(MsixBuildContext context, string executable, string command)
        {
            // Make sure all paths in arguments are converted to MSIX paths
            executable = Environment.ExpandEnvironmentVariables(executable);
            executable = context.PathConverter.ConvertPathToMsixPath(executable);
            command = context.PathConverter.ConvertPathsInTextToMsixPaths(command);

            // Removes the quoted form of the executable first, matched case-insensitively and
            // escaped so that backslashes and dots are literal. For example, a command "<exe>" /s
            // becomes " /s", which trimming turns into /s.
            var args = Regex.Replace(command, Regex.Escape($"\"{executable}\""), string.Empty, RegexOptions.IgnoreCase);
            // An unchanged length means no quoted occurrence was found, so the bare executable
            // text is removed instead, and that replacement is case-sensitive.
            if (args.Length == command.Length)
            {
                args = command.Replace(executable, string.Empty);
            }

            // Only spaces are trimmed, and a remainder that is all spaces becomes null rather than
            // an empty string.
            args = args.Trim(' ');
            if (args == string.Empty)
            {
                return null;
            }

            return args;
        }

        /// <summary>
        /// The fast path takes the first parsed argument as the executable, expands environment
        /// variables in it, and accepts it only if the expanded path is a requested file whose
        /// mapped item is also in the package. The result keeps both the raw and the expanded
        /// executable text. In every other case, including when parsing yields no arguments, the
        /// path-walking search decides, and it may return null.
        /// </summary>
        internal static CommandExecutableAndArgs ExtractCommandExecutableAndArgs(MsixBuildContext context, string command)
        {
            var args = CommandLineToArg.Convert(command);
            if (args.IsNotEmpty())
            {
                var executable = args[0];
                var executableExpanded = Environment.ExpandEnvironmentVariables(executable);
                if (context.FilesInRequest.TryGetValue(executableExpanded, out var item) && context.FilesInPackage.Contains(item))
                {
                    // The remaining arguments are rejoined with single spaces, so the original
                    // spacing between them is not kept.
                    var arguments = string.Join(" ", args.Skip(1));
                    return new CommandExecutableAndArgs(executable, executableExpanded, item, string.Join(" ", arguments));
                }
            }

            return ExtractCommandExecutableAndArgsByPathTraverse(context, command);
        }

        /// <summary>
        /// Resolves an advertised shortcut file to the installed path of the component it launches,
        /// or returns null if any step throws. The work runs on a new STA thread while the calling
        /// thread waits on the task result.
        /// </summary>
        internal static string GetAdvertisedShortcutTarget(string filePath)
        {
            // This function uses the MSI resolution to get the advertised shortcut state
            // For this we need to run it in a STA thread, as the MSI library will open some modals
            // that will hung the terminal without this
            var shortcutTargetTask = new TaskCompletionSource<string>();
            var thread = new Thread(() =>
            {
                try
                {
                    // The shortcut yields product, feature and component codes, and
                    // ProvideComponent with NoDetection turns them into the component's installed
                    // path.
                    var shortcutTarget = Installer.GetShortcutTarget(filePath);
                    var componentExePath = Installer.ProvideComponent(
                        shortcutTarget.ProductCode,
                        shortcutTarget.Feature,
                        shortcutTarget.ComponentCode,
                        InstallMode.NoDetection);

                    shortcutTargetTask.SetResult(componentExePath);
                }
                catch
                {
                    // Any exception becomes a null result, and because both branches set the
                    // result, the waiting caller is released once the worker finishes.
                    shortcutTargetTask.SetResult(null);
                }
            });

            // The apartment state has to be set before Start, because setting it on a running
            // thread throws.
            thread.SetApartmentState(ApartmentState.STA);

            thread.Start();

            return shortcutTargetTask.Task.Result;
        }

        /// <summary>
        /// Registers an application and its process in the PSF configuration unless its executable
        /// requires elevation. If requiresElevation is not given, it is computed from the requested
        /// file whose mapped value equals application.Executable, ignoring case, and First throws
        /// if there is no such file. An application whose Id is already present is not updated, so
        /// a later workingDirectory is ignored.
        /// </summary>
        internal static void AddPsfApplication(MsixBuildContext context, CT_ApplicationsApplication application, string workingDirectory = null, bool? requiresElevation = null)
        {
            if (requiresElevation == null)
            {
                var file = context.FilesInRequest.Where(@file => @file.Value.Equals(application.Executable, StringComparison.OrdinalIgnoreCase)).Select(@file => @file.Key).First();
                requiresElevation = CheckUACElevation(context, file);
            }

            if (requiresElevation == true)
            {
                // It doesn't make sense to add PSF stuff for executables with uac elevation. It won't have an effect anyway.
                return;
            }

            var psfConfig = context.PsfConfig;
            var app = psfConfig.Applications.FirstOrDefault(app => app.Id.Equals(application.Id));
            if (app == null)
            {
                app = new PsfApplication
                {
                    Id = application.Id,
                    Executable = application.Executable,
                    Arguments = application.Parameters1,
                    WorkingDirectory = workingDirectory,
                };
                psfConfig.Applications.Add(app);
            }

            // The process entry is keyed by the file name without extension, escaped as a
            // regular-expression literal. For example, my.app.exe gives my.app and then my\.app.
            // The duplicate check compares this escaped form exactly.
            var processName = Path.GetFileNameWithoutExtension(application.Executable);
            processName = Regex.Escape(processName);
            var process = psfConfig.Processes.FirstOrDefault(proc => proc.Executable.Equals(processName));
            if (process == null)
            {
                process = new PsfProcess
                {
                    Executable = processName,
                };
                psfConfig.Processes.Add(process);
            }
        }

        /// <summary>
        /// Returns true when the executable's embedded PE manifest text contains
        /// requireAdministrator (case-sensitive), and false when there is no manifest. A
        /// FileSources entry for the path replaces it first, so the manifest is read from that
        /// mapped location.
        /// </summary>
        internal static bool CheckUACElevation(MsixBuildContext context, string executable)
        {
            if(context.FileSources.TryGetValue(executable, out var source))
            {
                executable = source;
            }

            var manifest = PeManifestReader.Read(executable);
            return manifest != null && manifest.Contains("requireAdministrator");
        }

        /// <summary>
        /// Adds the AllowElevationCapability custom capability at most once; a second call finds
        /// the existing Capability2 entry and does nothing. The choice array is copied into a list,
        /// extended and written back, and Capabilities is created first if the manifest has none.
        /// </summary>
        internal static void AddAllowElevationCapability(Package.Package manifest)
        {
            var allowElevationCapability = manifest.Capabilities?.CustomCapabilityChoice?.Where(capability => capability is Capability2)
                                                                                        .Select(capability => capability as Capability2)
                                                                                        .FirstOrDefault(capability => MsixFormatHelpers.AllowElevationCapability.Equals(capability.Name));
            if (allowElevationCapability == null)
            {
                manifest.Capabilities ??= new CT_Capabilities();
                var customCapabilities = manifest.Capabilities?.CustomCapabilityChoice?.ToList() ?? new List<object>();
                customCapabilities.Add(new Capability2
                {
                    Name = MsixFormatHelpers.AllowElevationCapability,
                });
                manifest.Capabilities.CustomCapabilityChoice = customCapabilities.ToArray();
            }
        }

        /// <summary>
        /// Returns the working directory stored for the PSF application with the same Id (ordinal
        /// comparison), or null if there is no such application or no directory was set.
        /// </summary>
        internal static string GetApplicationWorkingDirectory(MsixBuildContext context, CT_ApplicationsApplication application)
        {
            return context.PsfConfig.Applications.Where(psfApp => string.Equals(psfApp.Id, application.Id)).Select(psfApp => psfApp.WorkingDirectory).FirstOrDefault();
        }

        /// <summary>
        /// Does a two-step lookup: the capability enum gives the manifest element type, and that
        /// type gives the type of its Name value. For example, RunFullTrust maps to Capability2,
        /// whose name type is string, so the result is true.
        /// </summary>
        internal static bool TryGetCapability(SelraTix.Package.MsixCapabilityName capability, out Type capabilityType, out Type capabilityNameType)
        {
            var result = CapabilitiesMapping.TryGetValue(capability, out capabilityType);
            result &= CapabilityNameMapping.TryGetValue(capabilityType, out capabilityNameType);

            return result;
        }

        /// <summary>
        /// Finds an executable whose path may contain unquoted spaces by growing a candidate one
        /// token at a time and testing it after each token. The command is split on the directory
        /// separator and then on spaces; the first token of a segment is appended with the
        /// separator, and later tokens with a space. For C:\Program Files\App\app.exe -x, the
        /// candidates are C:, C:\Program, C:\Program Files, C:\Program Files\App, C:\Program
        /// Files\App\app.exe and then the whole command.
        /// </summary>
        private static CommandExecutableAndArgs ExtractCommandExecutableAndArgsByPathTraverse(MsixBuildContext context, string command)
        {
            CommandExecutableAndArgs output = null;
            var parts = command.Split(Path.DirectorySeparatorChar);
            var file = string.Empty;
            foreach (var part in parts)
            {
                var items = part.Split(' ');
                for (var i = 0; i < items.Length; i++)
                {
                    var item = items[i];
                    if (file.IsEmpty())
                    {
                        file = item;
                    }
                    else
                    {
                        if (i == 0)
                        {
                            file += Path.DirectorySeparatorChar + item;
                        }
                        else
                        {
                            file += " " + item;
                        }
                    }

                    var path = Environment.ExpandEnvironmentVariables(file);
                    // Each match overwrites the earlier one, so the longest matching candidate
                    // wins, and null is returned if nothing matches.
                    if (context.FilesInRequest.TryGetValue(path, out var source) && context.FilesInPackage.Contains(source))
                    {
                        var arguments = ExtractCommandArgs(context, source, command);
                        output = new CommandExecutableAndArgs(file, path, source, arguments);
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Maps each supported capability to the manifest element class it is written as; a
        /// capability absent here makes TryGetCapability return false.
        /// </summary>
        private static readonly IReadOnlyDictionary<SelraTix.Package.MsixCapabilityName, Type> CapabilitiesMapping = new ReadOnlyDictionary<SelraTix.Package.MsixCapabilityName, Type>(
            new Dictionary<SelraTix.Package.MsixCapabilityName, Type>
            {
                [SelraTix.Package.MsixCapabilityName.InternetClient] = typeof(CT_CapabilitiesCapabilityChoiceCapability),
                [SelraTix.Package.MsixCapabilityName.InternetClientServer] = typeof(CT_CapabilitiesCapabilityChoiceCapability),
                [SelraTix.Package.MsixCapabilityName.PrivateNetworkClientServer] = typeof(CT_CapabilitiesCapabilityChoiceCapability),
                [SelraTix.Package.MsixCapabilityName.AllJoyn] = typeof(CT_CapabilitiesCapabilityChoiceCapability),
                [SelraTix.Package.MsixCapabilityName.CodeGeneration] = typeof(CT_CapabilitiesCapabilityChoiceCapability),

                [SelraTix.Package.MsixCapabilityName.RemovableStorage] = typeof(Capability3),
                [SelraTix.Package.MsixCapabilityName.Chat] = typeof(Capability3),
                [SelraTix.Package.MsixCapabilityName.VoipCall] = typeof(Capability3),
                [SelraTix.Package.MsixCapabilityName.Objects3D] = typeof(Capability3),
                [SelraTix.Package.MsixCapabilityName.BlockedChatMessages] = typeof(Capability3),
                [SelraTix.Package.MsixCapabilityName.PhoneCall] = typeof(Capability3),
                [SelraTix.Package.MsixCapabilityName.UserAccountInformation] = typeof(Capability3),
                [SelraTix.Package.MsixCapabilityName.SharedUserCertificates] = typeof(Capability3),
                [SelraTix.Package.MsixCapabilityName.EnterpriseAuthentication] = typeof(Capability3),
                [SelraTix.Package.MsixCapabilityName.Appointments] = typeof(Capability3),
                [SelraTix.Package.MsixCapabilityName.MusicLibrary] = typeof(Capability3),
                [SelraTix.Package.MsixCapabilityName.VideosLibrary] = typeof(Capability3),
                [SelraTix.Package.MsixCapabilityName.PicturesLibrary] = typeof(Capability3),
                [SelraTix.Package.MsixCapabilityName.Contacts] = typeof(Capability3),

                [SelraTix.Package.MsixCapabilityName.SpatialPerception] = typeof(Capability4),
                [SelraTix.Package.MsixCapabilityName.PhoneCallHistoryPublic] = typeof(Capability4),

                [SelraTix.Package.MsixCapabilityName.UserNotificationListener] = typeof(Capability5),
                [SelraTix.Package.MsixCapabilityName.RemoteSystem] = typeof(Capability5),
                [SelraTix.Package.MsixCapabilityName.BackgroundMediaPlayback] = typeof(Capability5),

                [SelraTix.Package.MsixCapabilityName.OfflineMapsManagement] = typeof(Capability6),

                [SelraTix.Package.MsixCapabilityName.UserDataTasks] = typeof(Capability7),

                [SelraTix.Package.MsixCapabilityName.GraphicsCapture] = typeof(Capability8),

                [SelraTix.Package.MsixCapabilityName.GazeInput] = typeof(Capability9),
                [SelraTix.Package.MsixCapabilityName.GlobalMediaControl] = typeof(Capability9),

                [SelraTix.Package.MsixCapabilityName.GraphicsCaptureProgrammatic] = typeof(Capability10),
                [SelraTix.Package.MsixCapabilityName.GraphicsCaptureWithoutBorder] = typeof(Capability10),

                [SelraTix.Package.MsixCapabilityName.RecordedCallsFolder] = typeof(Capability1),

                [SelraTix.Package.MsixCapabilityName.LowLevelDevices] = typeof(Capability),
                [SelraTix.Package.MsixCapabilityName.SystemManagement] = typeof(Capability),

                [SelraTix.Package.MsixCapabilityName.CustomInstallActions] = typeof(Capability2),
                [SelraTix.Package.MsixCapabilityName.AccessoryManager] = typeof(Capability2),
                [SelraTix.Package.MsixCapabilityName.DocumentsLibrary] = typeof(Capability2),
                [SelraTix.Package.MsixCapabilityName.UiAccess] = typeof(Capability2),
                [SelraTix.Package.MsixCapabilityName.AllowElevation] = typeof(Capability2),
                [SelraTix.Package.MsixCapabilityName.RunFullTrust] = typeof(Capability2),
                [SelraTix.Package.MsixCapabilityName.UnvirtualizedResources] = typeof(Capability2),
            });

        /// <summary>
        /// Maps each capability element class to the type of its Name value; Capability2 takes a
        /// plain string rather than one of the ST_ types.
        /// </summary>
        private static readonly IReadOnlyDictionary<Type, Type> CapabilityNameMapping = new ReadOnlyDictionary<Type, Type>(new Dictionary<Type, Type>
        {
            [typeof(CT_CapabilitiesCapabilityChoiceCapability)] = typeof(ST_Capability_Foundation),
            [typeof(Capability)] = typeof(ST_Capability_Iot),
            [typeof(Capability1)] = typeof(ST_Capability_Mobile),
            [typeof(Capability2)] = typeof(string),
            [typeof(Capability3)] = typeof(ST_Capability_Uap),
            [typeof(Capability4)] = typeof(ST_Capability_Uap_2),
            [typeof(Capability5)] = typeof(ST_Capability_Uap_3),
            [typeof(Capability7)] = typeof(ST_Capability_Uap_4),
            [typeof(Capability8)] = typeof(ST_Capability_Uap_6),
            [typeof(Capability9)] = typeof(ST_Capability_Uap_7),
            [typeof(Capability10)] = typeof(ST_Capability_Uap_11),
        });
    }
}
