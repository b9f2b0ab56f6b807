/*
 * Registers in-process COM servers from the captured registry as surrogate-server classes of a
 * package application. It then attaches classic File Explorer context-menu and drag-drop handlers
 * that point to those servers. Execute first walks the CLSID branches and calls
 * HandleSurrogateServer, which records each registered CLSID with the extensions object of the
 * application that received it. The second pass, over the Classes branches, only emits handlers
 * whose CLSID is in that record, so the two passes must run in this order. Lists are copied from
 * manifest arrays, changed, and written back as new arrays.
 */
using SelraTix.Commons;
using SelraTix.Msix.Package;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelraTix.Msix.Builder
{
    internal class AddSurrogateServersOperation : IMsixBuildOperation
    {
        private const string HkcuClassesKey = @"HKEY_CURRENT_USER\SOFTWARE\Classes";
        private const string HklmClassesKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes";
        private const string HkcuClsidKey = @"HKEY_CURRENT_USER\SOFTWARE\Classes\CLSID";
        private const string HkcuWow64ClsidKey = @"HKEY_CURRENT_USER\SOFTWARE\Wow6432Node\Classes\CLSID";
        private const string HklmClsidKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\CLSID";
        private const string HklmWow64ClsidKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Classes\CLSID";
        private const string InProcServer32SubKey = "InProcServer32";
        private const string ShellexSubKey = "shellex";
        private const string ContextMenuHandlersSubKey = "ContextMenuHandlers";
        private const string DragDropHandlersSubKey = "DragDropHandlers";
        private const string ThreadingModelValue = "ThreadingModel";

        /// <summary>
        /// Order matters: when one CLSID appears under several branches, Execute keeps the
        /// occurrence from the branch listed last. So the machine-wide native key wins over the
        /// machine-wide 32-bit key, which wins over both user keys.
        /// </summary>
        private static readonly IReadOnlyCollection<string> ClsidKeys = new List<string>
        {
            HkcuWow64ClsidKey,
            HkcuClsidKey,
            HklmWow64ClsidKey,
            HklmClsidKey,
        }.AsReadOnly();

        /// <summary>
        /// Same last-wins rule as ClsidKeys: a class key present under both hives is taken from the
        /// machine hive.
        /// </summary>
        private static readonly IReadOnlyCollection<string> ClassesKeys = new List<string>
        {
            HkcuClassesKey,
            HklmClassesKey,
        }.AsReadOnly();

        public void Execute(MsixBuildContext context)
        {
            // Keyed by CLSID key name, ignoring case, with the extensions object of the
            // application that received the surrogate class as the value. HandleContextMenuHandler
            // looks handler CLSIDs up here.
            var addedSurrogateServers = new Dictionary<string, CT_ApplicationExtensions>(StringComparer.OrdinalIgnoreCase);

            // first handle registry hives which contain a CLSID branch with emulated COM servers
            ClsidKeys
                .Select(key => context.RegistryContext.FindNode(key))
                .Where(node => node != null && node.Children.IsNotEmpty()) // only process non empty nodes
                .SelectMany(node => node.Children) // process children (individual CLSID)
                .GroupBy(clsid => clsid.SubKey, StringComparer.OrdinalIgnoreCase) // <- pick last
                .Select(clsidLookup => clsidLookup.Last())
                .ToDictionary(clsid => clsid.SubKey, clsid => clsid, StringComparer.OrdinalIgnoreCase)
                .ForEach(clsid => HandleSurrogateServer(context, clsid.Value, addedSurrogateServers));

            // registry hives which contain a file class branch with file explorer shell integrations
            ClassesKeys
                .Select(@class => context.RegistryContext.FindNode(@class))
                .Where(classesNode => classesNode != null && classesNode.Children.IsNotEmpty()) // only process non empty nodes
                .SelectMany(classNode => classNode.Children) // process children (individual classes)
                .GroupBy(classNode => classNode.SubKey, StringComparer.OrdinalIgnoreCase) // <- pick last
                .Select(classLookup => classLookup.Last())
                .ToDictionary(classNode => classNode.SubKey, classNode => classNode, StringComparer.OrdinalIgnoreCase)
                .ForEach(classNode =>
                {
                    // Both handler kinds are tried for every class; each call returns early when
                    // the class has no matching shellex subkey.
                    HandleContextMenuHandler<CT_FileExplorerClassicContextMenuHandler_Desktop9>(context, ST_ExtensionCategory_Desktop9.windowsfileExplorerClassicContextMenuHandler, ContextMenuHandlersSubKey, classNode.Value, addedSurrogateServers);
                    HandleContextMenuHandler<CT_FileExplorerClassicDragDropContextMenuHandler_Desktop9>(context, ST_ExtensionCategory_Desktop9.windowsfileExplorerClassicDragDropContextMenuHandler, DragDropHandlersSubKey, classNode.Value, addedSurrogateServers);
                });
        }

        private void HandleSurrogateServer(MsixBuildContext context, MsixRegistryTreeNode clsid, IDictionary<string, CT_ApplicationExtensions> addedSurrogateServers)
        {
            // A CLSID is skipped without changes unless it has InProcServer32, a mappable
            // ThreadingModel, and a default value naming the server file.
            var inProcServer32 = context.RegistryContext.FindNode(clsid, InProcServer32SubKey);
            if (inProcServer32 == null) return;

            var threadingModelAsString = inProcServer32.FindRegValueByName(ThreadingModelValue)?.Value?.ToString();
            if (threadingModelAsString.IsEmpty()) return;

            var threadingModel = MapThreadingModel(threadingModelAsString);
            if (threadingModel == null) return;

            var executable = inProcServer32.FindRegValueByName(null)?.Value?.ToString();
            if (executable.IsEmpty()) return;

            // Quotes are stripped and environment variables are expanded with the build machine's
            // environment, so the path can match a FilesInRequest key. The transformed path must
            // then also be in FilesInPackage.
            executable = executable.Trim('"');
            var executableExpanded = Environment.ExpandEnvironmentVariables(executable!);
            if (!context.FilesInRequest.TryGetValue(executableExpanded, out var executableTransformed)) return;
            if (!context.FilesInPackage.Contains(executableTransformed)) return;

            var displayName = clsid.FindRegValueByName(null)?.Value?.ToString();
            // displayName stays null when the CLSID key has no default value.
            var inProcServerDir = Path.GetDirectoryName(executableTransformed);

            // find relevant application in manifest of which the folder path matches with the task server
            var application = (context.Manifest.Applications ?? Enumerable.Empty<CT_ApplicationsApplication>())
                .Where(app => app.Executable.IsNotEmpty())
                .Where(app =>
                {
                    // This is a plain string-prefix test on directories. An executable with no
                    // directory part gives an empty string, which prefixes any server directory.
                    // Ordering by directory length then prefers the deepest match, and only
                    // applications with CT_VisualElements that leave AppListEntry unset survive.
                    var applicationExecutableDir = Path.GetDirectoryName(app.Executable);
                    return inProcServerDir.StartsWith(applicationExecutableDir, StringComparison.OrdinalIgnoreCase);
                })
                .OrderByDescending(app => Path.GetDirectoryName(app.Executable).Length)
                .Where(app => app.VisualElementsChoice is CT_VisualElements visualElements && !visualElements.AppListEntrySpecified)
                .FirstOrDefault();
            // With no qualifying application the CLSID is not recorded, so shell handlers pointing
            // to it are skipped as well.
            if (application == null) return;

            application.Extensions ??= new CT_ApplicationExtensions();
            var extensions = application.Extensions.Items.IsNotEmpty() ? application.Extensions.Items.ToList() : [];

            // Reuses the first plain Extension that has no item yet or already holds a
            // CT_ComServer with at least one surrogate server. A ComServer with an empty surrogate
            // list is passed over, so a new extension gets added instead.
            var extension = extensions
                .Where(ext => ext is Extension)
                .Select(ext => ext as Extension)
                .Where(ext => ext.Item is CT_ComServer { SurrogateServer: not null and { Length: > 0 } } || ext.Item == null)
                .FirstOrDefault();
            if (extension == null)
            {
                extension = new Extension();
                extension.Category = ST_ExtensionCategory_Com.windowscomServer;
                extensions.Add(extension);
                // Items is an array, so the list containing the new extension must be assigned
                // back or the addition is lost.
                application.Extensions.Items = extensions.ToArray();
            }

            var comServer = extension.Item as CT_ComServer;
            if (comServer == null)
            {
                comServer = new CT_ComServer();
                extension.Item = comServer;
            }

            // All classes of an application go into its first surrogate server; a server is
            // created only when none exists.
            var surrogateServers = comServer.SurrogateServer.IsNotEmpty() ? comServer.SurrogateServer.ToList() : [];

            CT_SurrogateServer surrogateServer;
            if (surrogateServers.IsEmpty())
            {
                surrogateServer = new CT_SurrogateServer();
                surrogateServers.Add(surrogateServer);
                comServer.SurrogateServer = surrogateServers.ToArray();
            }
            else
            {
                surrogateServer = surrogateServers[0];
            }

            var surrogateClasses = surrogateServer.Class.IsNotEmpty() ? surrogateServer.Class.ToList() : [];

            var surrogateClass = new CT_SurrogateClass();
            surrogateClass.Id = MsixFormatHelpers.FormatClsid(clsid.SubKey, true);
            // Path is the transformed package path, not the expanded source path used for the
            // lookup.
            surrogateClass.Path = executableTransformed;
            surrogateClass.DisplayName = displayName;
            surrogateClass.ThreadingModel = threadingModel.Value;

            surrogateClasses.Add(surrogateClass);
            surrogateServer.Class = surrogateClasses.ToArray();

            // Execute passes CLSIDs already made unique ignoring case, so each key is written once
            // per run.
            addedSurrogateServers[clsid.SubKey] = application.Extensions;
        }

        /// <summary>
        /// Maps the registry ThreadingModel text, ignoring case, to the manifest enum. "Apartment"
        /// gives STA, "Free" or "MTA" gives MTA, and "Both", "MainSTA" and "Neutral" map by name.
        /// Any other text returns null, which makes HandleSurrogateServer skip the CLSID.
        /// </summary>
        private ST_ThreadingModelCom? MapThreadingModel(string threadingModelAsString)
        {
            ST_ThreadingModelCom? threadingModel = null;
            switch (threadingModelAsString.ToLowerInvariant())
            {
                case "both":
                    threadingModel = ST_ThreadingModelCom.Both;
                    break;

                case "apartment":
                    threadingModel = ST_ThreadingModelCom.STA;
                    break;

                case "free":
                case "mta":
                    threadingModel = ST_ThreadingModelCom.MTA;
                    break;

                case "mainsta":
                    threadingModel = ST_ThreadingModelCom.MainSTA;
                    break;

                case "neutral":
                    threadingModel = ST_ThreadingModelCom.Neutral;
                    break;
            }
            return threadingModel;
        }

        /// <summary>
        /// For one class key, reads each handler under shellex plus shellxSubKey, whose default
        /// value is a CLSID. It adds an entry of type T to the same extensions object that received
        /// that CLSID's surrogate class. Handlers whose CLSID was not registered as a surrogate
        /// server are skipped.
        /// </summary>
        private void HandleContextMenuHandler<T>(
            MsixBuildContext context,
            ST_ExtensionCategory_Desktop9 extensionCategory,
            string shellxSubKey,
            MsixRegistryTreeNode @class,
            IDictionary<string, CT_ApplicationExtensions> addedSurrogateServers) where T : CT_IContextMenuHandler_Desktop9, new()
        {
            // check for shell extension
            var contextMenuHandlersNode = context.RegistryContext.FindNode(Path.Combine(@class.Key, ShellexSubKey, shellxSubKey));
            if (contextMenuHandlersNode == null || contextMenuHandlersNode.Children.IsEmpty()) return;

            // iterate through the possibly in-proc COM servers to check for already added surrogate servers
            foreach (var contextMenuHandler in contextMenuHandlersNode.Children)
            {
                var clsid = contextMenuHandler.FindRegValueByName(null)?.Value?.ToString();
                // The lookup uses the value text as stored, ignoring case only, so it must match
                // the CLSID key name in the same form.
                if (clsid.IsEmpty() || !addedSurrogateServers.TryGetValue(clsid, out var extensions)) continue;

                var extensionItems = extensions.Items.IsNotEmpty() ? extensions.Items.ToList() : [];

                // An Extension_Desktop9 is reused if it holds a non-empty T or no item. One
                // holding the other handler type fails the T test, so context-menu and drag-drop
                // handlers end up in separate extensions, each with its own category.
                var extension = extensionItems
                    .Where(ext => ext is Extension_Desktop9)
                    .Select(ext => ext as Extension_Desktop9)
                    .Where(ext => ext.Item is T { Items: not null and { Length: > 0 } } || ext.Item == null)
                    .FirstOrDefault();

                if (extension == null)
                {
                    extension = new Extension_Desktop9();
                    extension.Category = extensionCategory;
                    extensionItems.Add(extension);
                    extensions.Items = extensionItems.ToArray();
                }

                var shellExtension = extension.Item as T;
                // A reused extension with a null item gets a fresh T here.
                shellExtension ??= Activator.CreateInstance<T>();
                extension.Item = shellExtension;

                var extensionHandlers = shellExtension.Items.IsNotEmpty() ? shellExtension.Items.ToList() : [];

                var extensionHandler = new CT_ExtensionHandler_Desktop9();
                // Type is the name of the class key the handler was found under; Clsid is the
                // formatted value from the handler key.
                extensionHandler.Type = @class.SubKey;
                extensionHandler.Clsid = MsixFormatHelpers.FormatClsid(clsid, true);

                extensionHandlers.Add(extensionHandler);
                shellExtension.Items = extensionHandlers.ToArray();
            }
        }
    }
}
