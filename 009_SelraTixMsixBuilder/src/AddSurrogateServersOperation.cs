/*
 * Turns COM classes found in the captured registry into manifest entries, in two passes. The first
 * pass reads the CLSID keys and finds in-process servers whose DLL is deployed in the package. It
 * adds each one as a surrogate class to the COM server extension of an application whose
 * executable directory contains that DLL. The second pass reads the shellex context-menu and
 * drag-drop handler entries under the Classes keys and registers only those whose CLSID the first
 * pass added. The passes share a dictionary from CLSID to the application's extensions, so the
 * CLSID pass must run first.
 */
using SelraTix.Commons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections.Immutable;
using SelraTix.Msix.Package;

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
        /// GroupBy followed by Last keeps the node from the key that comes latest in this list. So
        /// a CLSID present under several keys is taken from HKLM\SOFTWARE\Classes\CLSID first, then
        /// HKLM Wow6432Node, then HKCU, then HKCU Wow6432Node.
        /// </summary>
        private static readonly IReadOnlyCollection<string> ClsidKeys = new List<string> { HkcuWow64ClsidKey, HkcuClsidKey, HklmWow64ClsidKey, HklmClsidKey }.AsReadOnly();

        /// <summary>
        /// The same Last rule makes an HKLM class node win over an HKCU node with the same subkey
        /// name.
        /// </summary>
        private static readonly IReadOnlyCollection<string> ClassesKeys = new List<string> { HkcuClassesKey, HklmClassesKey }.AsReadOnly();

        public void Execute(MsixBuildContext context)
        {
            // Keys are CLSID subkey names compared ignoring case; each value is the Extensions
            // object of the application that got the surrogate class, and the handler pass appends
            // to it.
            var addedSurrogateServers = new Dictionary<string, CT_ApplicationExtensions>(StringComparer.OrdinalIgnoreCase);
            // Shared by both passes so the progress message is set once, and only if there is at
            // least one node to process.
            var processingMessageShown = false;

            // Children of all existing CLSID keys are merged; after GroupBy every subkey is unique
            // ignoring case, so ToDictionary cannot hit a duplicate key.
            ClsidKeys
                .Select(key => context.RegistryContext.FindNode(key))
                .Where(node => node != null && node.Children.IsNotEmpty())
                .SelectMany(node => node.Children)
                .GroupBy(clsid => clsid.SubKey, StringComparer.OrdinalIgnoreCase)
                .Select(clsidLookup => clsidLookup.Last())
                .ToDictionary(clsid => clsid.SubKey, clsid => clsid, StringComparer.OrdinalIgnoreCase)
                .ForEach(clsid =>
                {
                    if (!processingMessageShown)
                    {
                        context.ProgressCallback.SetMessage("Adding surrogate servers...");
                        processingMessageShown = true;
                    }
                    HandleSurrogateServer(context, clsid.Value, addedSurrogateServers);
                });

            // Each class node, such as a file extension or ProgID, is checked for both handler
            // kinds.
            ClassesKeys
                .Select(@class => context.RegistryContext.FindNode(@class))
                .Where(classesNode => classesNode != null && classesNode.Children.IsNotEmpty())
                .SelectMany(classNode => classNode.Children)
                .GroupBy(classNode => classNode.SubKey, StringComparer.OrdinalIgnoreCase)
                .Select(classLookup => classLookup.Last())
                .ToDictionary(classNode => classNode.SubKey, classNode => classNode, StringComparer.OrdinalIgnoreCase)
                 .ForEach(classNode =>
                 {
                     if (!processingMessageShown)
                     {
                         context.ProgressCallback.SetMessage("Adding surrogate servers...");
                         processingMessageShown = true;
                     }
                     HandleContextMenuHandler<CT_FileExplorerClassicContextMenuHandler_Desktop9>(context, ST_ExtensionCategory_Desktop9.windowsFileExplorerContextMenuHandler, ContextMenuHandlersSubKey, classNode.Value, addedSurrogateServers);
                     HandleContextMenuHandler<CT_FileExplorerClassicDragDropContextMenuHandler_Desktop9>(context, ST_ExtensionCategory_Desktop9.windowsFileExplorerDragDropContextMenuHandler, DragDropHandlersSubKey, classNode.Value, addedSurrogateServers);
                 });
        }

        /// <summary>
        /// Returns without changing the manifest when any step fails: no InProcServer32 subkey, a
        /// missing or unmapped ThreadingModel, an empty server path, a DLL not in the request or
        /// package, or no matching application.
        /// </summary>
        private void HandleSurrogateServer(MsixBuildContext context, MsixRegistryTreeNode clsid, IDictionary<string, CT_ApplicationExtensions> addedSurrogateServers)
        {
            var inProcServerDir = default(string);

            var inProcServerNode = context.RegistryContext.FindNode(clsid, InProcServer32SubKey);
            if (inProcServerNode == null)
            {
                return;
            }

            var threadingModelAsString = inProcServerNode.FindRegValueByName(ThreadingModelValue)?.Value?.ToString();
            if (threadingModelAsString.IsEmpty())
            {
                return;
            }

            var threadingModel = MapThreadingModel(threadingModelAsString);
            if (threadingModel == null)
            {
                return;
            }

            // The value read here with no name argument is used as the server DLL path.
            var inProcServerAsString = inProcServerNode.FindRegValueByName()?.Value?.ToString();
            if (inProcServerAsString.IsEmpty())
            {
                return;
            }

            // Surrounding quotes are removed and variables expanded with the build machine's
            // environment, so a path such as "%ProgramFiles%\App\x.dll" can match a key of
            // FilesInRequest.
            inProcServerAsString = inProcServerAsString.Trim('"');
            var inProcServerExpanded = System.Environment.ExpandEnvironmentVariables(inProcServerAsString);

            // FilesInRequest maps a source path to its deployed path, and that deployed path must
            // also be among FilesInPackage.
            if (!context.FilesInRequest.TryGetValue(inProcServerExpanded, out var inProcServerDeployed) || !context.FilesInPackage.Contains(inProcServerDeployed))
            {
                return;
            }

            // The display name may be null when the CLSID node has no such value.
            var displayName = clsid.FindRegValueByName()?.Value?.ToString();

            inProcServerDir = Path.GetDirectoryName(inProcServerDeployed);
            // The DLL directory must start with the executable's directory, compared ignoring
            // case; the longest executable directory wins. For example, with the DLL in App\bin
            // and executables in App and App\bin, the App\bin application is chosen. Only
            // applications whose visual elements are CT_VisualElements with AppListEntrySpecified
            // false qualify.
            var application = (context.Manifest.Applications ?? Enumerable.Empty<CT_ApplicationsApplication>()).Where(app => app.Executable.IsNotEmpty())
                .Where(app => inProcServerDir.StartsWith(Path.GetDirectoryName(app.Executable), StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(app => Path.GetDirectoryName(app.Executable).Length)
                .Where(app => (app.VisualElementsChoice as CT_VisualElements)?.AppListEntrySpecified == false)
                .FirstOrDefault();

            if (application != null)
            {
                // An extension is reused if it holds a COM server with at least one surrogate
                // server, or holds no item; otherwise a new windowsComServer extension is
                // appended. The Items array is replaced, not changed in place.
                application.Extensions = application.Extensions ?? new CT_ApplicationExtensions();
                var extensions = application.Extensions.Items.IsNotEmpty() ? application.Extensions.Items.ToList() : new List<object>();
                var comServerExtension = extensions.Where(ext => ext is Extension).Select(ext => ext as Extension)
                    .Where(ext => ext.Item is CT_ComServer server ? (server.SurrogateServer ?? Enumerable.Empty<CT_SurrogateServer>()).IsNotEmpty() : ext.Item == null).FirstOrDefault();
                if (comServerExtension == null)
                {
                    comServerExtension = new Extension { Category = ST_ExtensionCategory_Com.windowsComServer };
                    extensions.Add(comServerExtension);
                    application.Extensions.Items = extensions.ToArray();
                }

                var comServer = comServerExtension.Item as CT_ComServer;
                if (comServer == null)
                {
                    comServer = new CT_ComServer();
                    comServerExtension.Item = comServer;
                }

                // Classes always go to the first surrogate server, which is created if the COM
                // server has none.
                var surrogates = comServer.SurrogateServer.IsNotEmpty() ? comServer.SurrogateServer.ToList() : new List<CT_SurrogateServer>();
                var surrogateServer = default(CT_SurrogateServer);
                if (surrogates.IsEmpty())
                {
                    surrogateServer = new CT_SurrogateServer();
                    surrogates.Add(surrogateServer);
                    comServer.SurrogateServer = surrogates.ToArray();
                }
                else
                {
                    surrogateServer = surrogates[0];
                }

                var classes = surrogateServer.Class.IsNotEmpty() ? surrogateServer.Class.ToList() : new List<CT_SurrogateClass>();
                // The path stored is the deployed package path, not the registry path.
                var surrogateClass = new CT_SurrogateClass
                {
                    Id = clsid.SubKey.FormatClsid(true),
                    Path = inProcServerDeployed,
                    DisplayName = displayName,
                    ThreadingModel = threadingModel.Value
                };

                classes.Add(surrogateClass);

                surrogateServer.Class = classes.ToArray();
                // The raw subkey is stored; the handler pass finds it by the registry value text,
                // ignoring case, so both must use the same CLSID spelling.
                addedSurrogateServers[clsid.SubKey] = application.Extensions;
            }
        }

        // The registry threading model 'Both|Apartment|Free|MTA|MainSTA|Neutral' is mapped to ST_ThreadingModelCom.
        private ST_ThreadingModelCom? MapThreadingModel(string threadingModelAsString)
        {
            ST_ThreadingModelCom? threadingModel = null;
            // Matching ignores case. Any other value returns null, and the caller skips the class.
            switch (threadingModelAsString.ToLowerInvariant())
            {
                case "both":
                    threadingModel = ST_ThreadingModelCom.Both;
                    break;

                case "apartment":
                    threadingModel = ST_ThreadingModelCom.StaThreading;
                    break;

                // Both registry spellings of the free-threaded model give the same result.
                case "free":
                case "mta":
                    threadingModel = ST_ThreadingModelCom.MtaThreading;
                    break;

                case "mainsta":
                    threadingModel = ST_ThreadingModelCom.MainStaThreading;
                    break;

                case "neutral":
                    threadingModel = ST_ThreadingModelCom.NeutralThreading;
                    break;
            }
            return threadingModel;
        }

        /// <summary>
        /// T and extensionCategory pick the manifest handler type, context menu or drag-drop. The
        /// node looked up is the class key, then shellex, then shellxSubKey, joined by
        /// Path.Combine.
        /// </summary>
        private void HandleContextMenuHandler<T>(MsixBuildContext context, ST_ExtensionCategory_Desktop9 extensionCategory, string shellxSubKey, MsixRegistryTreeNode @class, IDictionary<string, CT_ApplicationExtensions> addedSurrogateServers) where T : CT_IContextMenuHandler_Desktop9, new()
        {
            var shellxNode = context.RegistryContext.FindNode(Path.Combine(@class.Key, ShellexSubKey, shellxSubKey));
            if (shellxNode == null || shellxNode.Children.IsEmpty())
            {
                return;
            }

            // Each child is one handler registration; only its value is used, not the child's own
            // name.
            foreach (var handlerNode in shellxNode.Children)
            {
                var clsidAsString = handlerNode.FindRegValueByName()?.Value?.ToString();

                // Handlers whose CLSID got no surrogate class in the first pass are skipped.
                if (clsidAsString.IsEmpty() || !addedSurrogateServers.TryGetValue(clsidAsString, out var applicationExtensions))
                {
                    continue;
                }

                var extensions = applicationExtensions.Items.IsNotEmpty() ? applicationExtensions.Items.ToList() : new List<object>();
                // An extension is reused only if its item is a T with handlers, or it has no item.
                // An extension that holds the other handler type is passed over, so context menu
                // and drag-drop handlers end up in separate extensions.
                var handlerExtension = extensions.Where(ext => ext is Extension_Desktop9).Select(ext => ext as Extension_Desktop9)
                    .Where(ext => ext.Item is T existingHandler ? (existingHandler.Items ?? Enumerable.Empty<CT_ExtensionHandler_Desktop9>()).IsNotEmpty() : ext.Item == null).FirstOrDefault();
                if (handlerExtension == null)
                {
                    handlerExtension = new Extension_Desktop9 { Category = extensionCategory };
                    extensions.Add(handlerExtension);
                    applicationExtensions.Items = extensions.ToArray();
                }

                var handler = handlerExtension.Item as T;
                if (handler == null)
                {
                    handler = new T();
                    handlerExtension.Item = handler;
                }

                var handlers = handler.Items.IsNotEmpty() ? handler.Items.ToList() : new List<CT_ExtensionHandler_Desktop9>();
                // Type takes the class node's subkey name, so handlers found under a node named
                // .txt get Type .txt.
                var extensionHandler = new CT_ExtensionHandler_Desktop9
                {
                    Type = @class.SubKey,
                    Clsid = clsidAsString.FormatClsid(true)
                };

                handlers.Add(extensionHandler);
                // The array is rebuilt each time because manifest collections are fixed-size
                // arrays.
                handler.Items = handlers.ToArray();
            }
        }
    }
}
