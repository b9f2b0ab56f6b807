/*
 * Turns COM in-process server and Explorer shell handler entries from the captured registry into
 * MSIX manifest extensions. Execute first walks the CLSID keys. Each CLSID whose InProcServer32
 * DLL is in the package and has a known threading model becomes a surrogate class in a
 * windowsComServer extension of a matching application. Each CLSID added this way is recorded in a
 * shared dictionary that maps it to that application's Extensions object. A second pass reads the
 * shellex ContextMenuHandlers and DragDropHandlers under each Classes subkey, and only handlers
 * whose CLSID is in that dictionary become desktop9 handlers on the same application, so the CLSID
 * pass must run first.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;
using SelraTix.Commons;
using SelraTix.Msix.Package;
using static BriroVex.Msix.MsixUtils;

namespace BriroVex.Msix
{
    class AddSurrogateServersOperation : IMsixBuildOperation
    {
        private const string HkcuClassesKey = "HKEY_CURRENT_USER\\SOFTWARE\\Classes";
        private const string HklmClassesKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Classes";

        private const string HkcuClsidKey = HkcuClassesKey + "\\CLSID";
        private const string HkcuWow64ClsidKey = "HKEY_CURRENT_USER\\SOFTWARE\\Wow6432Node\\Classes\\CLSID";
        private const string HklmClsidKey = HklmClassesKey + "\\CLSID";
        private const string HklmWow64ClsidKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Classes\\CLSID";
            
        private const string InProcServer32SubKey = "InProcServer32";
        private const string ShellexSubKey = "shellex";
        private const string ContextMenuHandlersSubKey = "ContextMenuHandlers";
        private const string DragDropHandlersSubKey = "DragDropHandlers";
        private const string ThreadingModelValue = "ThreadingModel";

        /// <summary>
        /// The order matters. Execute keeps the last node for each duplicated CLSID, so a CLSID
        /// present under both HKCU\...\CLSID and HKLM\...\CLSID resolves to the HKLM native node,
        /// which outranks HKLM Wow6432Node, HKCU native and HKCU Wow6432Node in turn.
        /// </summary>
        private static readonly ICollection<string> ClsidKeys = new List<string>
        {
            HkcuWow64ClsidKey,
            HkcuClsidKey,
            HklmWow64ClsidKey,
            HklmClsidKey
        };

        /// <summary>
        /// As with ClsidKeys, the later entry wins on duplicates, so a class subkey found under
        /// both hives uses the HKLM node.
        /// </summary>
        private static readonly IReadOnlyCollection<string> ClassesKeys = new List<string>
        {
            HkcuClassesKey,
            HklmClassesKey
        }.AsReadOnly();

        public void Execute(MsixBuildContext context)
        {
            // Keyed case-insensitively by CLSID subkey, with the Extensions object of the
            // application that received the surrogate class as the value. HandleSurrogateServer
            // fills it and HandleContextMenuHandler reads it.
            var addedSurrogateServers = new Dictionary<
                string,
                CT_ApplicationExtensions>(StringComparer.OrdinalIgnoreCase);

            // GroupBy with Last picks one node per CLSID before ToDictionary, so the dictionary
            // build never meets a duplicate key under the same comparer.
            ClsidKeys.Select(key => context.RegistryContext.FindNode(key))
                .Where(node => node != null && node.Children.IsNotEmpty())
                .SelectMany(node => node.Children)
                .GroupBy(clsid => clsid.SubKey, StringComparer.OrdinalIgnoreCase)
                .Select(clsidLookup => clsidLookup.Last())
                .ToDictionary(
                    clsid => clsid.SubKey,
                    clsid => clsid,
                    StringComparer.OrdinalIgnoreCase)
                .ForEach(clsid =>
                {
                    HandleSurrogateServer(context, clsid.Value, addedSurrogateServers);
                });

            // Every class subkey, such as ".txt", is checked for both context menu and drag-drop
            // handlers.
            ClassesKeys.Select(@class => context.RegistryContext.FindNode(@class))
                .Where(classesNode => classesNode != null && classesNode.Children.IsNotEmpty())
                .SelectMany(classNode => classNode.Children)
                .GroupBy(classNode => classNode.SubKey, StringComparer.OrdinalIgnoreCase)
                .Select(classLookup => classLookup.Last())
                .ToDictionary(
                    classNode => classNode.SubKey,
                    classNode => classNode,
                    StringComparer.OrdinalIgnoreCase)
                .ForEach(classNode =>
                {
                    HandleContextMenuHandler<CT_FileExplorerClassicContextMenuHandler_Desktop9>(
                        context,
                        ST_ExtensionCategory_Desktop9.windowsFileExplorerContextMenuHandler,
                        ContextMenuHandlersSubKey,
                        classNode.Value,
                        addedSurrogateServers);

                    HandleContextMenuHandler<CT_FileExplorerClassicDragDropContextMenuHandler_Desktop9>(
                        context,
                        ST_ExtensionCategory_Desktop9.windowsFileExplorerDragDropHandler,
                        DragDropHandlersSubKey,
                        classNode.Value,
                        addedSurrogateServers);
                });
        }

        /// <summary>
        /// Each missing prerequisite ends the method with no change and no dictionary entry: no
        /// InProcServer32, no threading model, an unrecognised model, no server path, a file
        /// outside the package, or no matching application.
        /// </summary>
        private void HandleSurrogateServer(
            MsixBuildContext context,
            MsixRegistryTreeNode clsid,
            IDictionary<string,
                CT_ApplicationExtensions> addedSurrogateServers)
        {
            var inProcServer = context.RegistryContext.FindNode(clsid, InProcServer32SubKey);
            if (inProcServer == null)
            {
                return;
            }

            string threadingModelAsString = inProcServer
                .FindRegValueByName(ThreadingModelValue)?.Value?.ToString();

            // A missing ThreadingModel value gives null here, which IsEmpty treats as a reason to
            // skip the CLSID.
            if (threadingModelAsString.IsEmpty())
            {
                return;
            }

            ST_ThreadingModelCom? threadingModel = MapThreadingModel(threadingModelAsString);
            if (!threadingModel.HasValue)
            {
                return;
            }

            // The InProcServer32 value looked up with no name holds the DLL path.
            string unexpandedInProcServerPath = inProcServer
                .FindRegValueByName()?.Value?.ToString();

            if (unexpandedInProcServerPath.IsEmpty())
            {
                return;
            }

            // Quotes are trimmed before expansion so that a quoted path like
            // "\"%ProgramFiles%\\App\\x.dll\"" expands against the current process environment and
            // can match a FilesInRequest key.
            string inProcServerPath =
                Environment.ExpandEnvironmentVariables(
                    unexpandedInProcServerPath.Trim('"'));

            // FilesInRequest maps a source file path to its path inside the package. That package
            // path must also appear in FilesInPackage.
            if (!context.FilesInRequest.TryGetValue(
                inProcServerPath,
                out string packageInProcServerPath) ||
                (!context.FilesInPackage.Contains(packageInProcServerPath)))
            {
                return;
            }

            // The CLSID key's own nameless value becomes the surrogate class DisplayName and may
            // be null.
            string tagAsString = clsid
                .FindRegValueByName()?.Value?.ToString();

            var inProcServerDir = Path.GetDirectoryName(packageInProcServerPath);
            // Applications are kept when their executable directory is a case-insensitive string
            // prefix of the DLL's package directory, longest first. For a DLL in App\bin with
            // executables App\a.exe and App\bin\b.exe, b.exe's application is tried first. The
            // visual-elements filter runs after ordering, so the first application without an
            // AppListEntry is taken.
            CT_ApplicationsApplication app = (context.Manifest.Applications ?? Enumerable.Empty<CT_ApplicationsApplication>())
                .Where(application => application.Executable.IsNotEmpty())
                .Where(application => inProcServerDir.StartsWith(
                    Path.GetDirectoryName(application.Executable),
                    StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(application => Path.GetDirectoryName(application.Executable).Length)
                .Where(application => application.VisualElementsChoice is CT_VisualElements visualElements && !visualElements.AppListEntrySpecified)
                .FirstOrDefault();

            // With no matching application the CLSID is not recorded, so its shell handlers are
            // skipped later too.
            if (app != null)
            {
                if (app.Extensions == null)
                    app.Extensions = new CT_ApplicationExtensions();

                // Items is an array, so it is copied to a list to grow it and written back only
                // when a new extension is added.
                var appendedExtensions = (app.Extensions.Items.IsNotEmpty() ?
                    app.Extensions.Items.ToList() :
                    new List<object>());

                // Reuses the first Extension whose ComServer already has surrogate servers, or one
                // with no Item. An Extension holding a ComServer without surrogate servers is not
                // reused.
                var appendedExtension = appendedExtensions
                    .Where(ext => ext is Extension)
                    .Select(ext => ext as Extension)
                    .Where(ext =>
                    {
                        if (ext.Item is CT_ComServer comServer)
                        {
                            var surrogateServers = comServer.SurrogateServer;
                            return (surrogateServers ?? Enumerable.Empty<CT_SurrogateServer>()).IsNotEmpty();
                        }

                        return (ext.Item == null);
                    })
                    .FirstOrDefault();

                if (appendedExtension == null)
                {
                    appendedExtension = new Extension();
                    appendedExtension.Category = ST_ExtensionCategory_Com.windowsComServer;

                    appendedExtensions.Add(appendedExtension);
                    app.Extensions.Items = appendedExtensions.ToArray();
                }

                // A reused extension with a null Item gets a fresh ComServer here.
                var comServerItem = appendedExtension.Item as CT_ComServer;
                if (comServerItem == null)
                {
                    comServerItem = new CT_ComServer();
                    appendedExtension.Item = comServerItem;
                }

                var surrogateServersList = (comServerItem.SurrogateServer.IsNotEmpty() ?
                    comServerItem.SurrogateServer.ToList() :
                    new List<CT_SurrogateServer>());

                // Every surrogate class added by this operation goes into the first surrogate
                // server of the chosen extension.
                CT_SurrogateServer surrogateServer;
                if (surrogateServersList.IsEmpty())
                {
                    surrogateServer = new CT_SurrogateServer();
                    surrogateServersList.Add(surrogateServer);
                    comServerItem.SurrogateServer = surrogateServersList.ToArray();
                }
                else 
                {
                    surrogateServer = surrogateServersList[0];
                }

                var surrogateServerClass = (surrogateServer.Class.IsNotEmpty() ?
                    surrogateServer.Class.ToList() :
                    new List<CT_SurrogateClass>());

                var clsidAsGuidString = FormatClsid(clsid.SubKey, true);

                // No existing class with the same Id is checked for. Execute passes each CLSID
                // subkey here at most once per run.
                surrogateServerClass.Add(new CT_SurrogateClass
                {
                    Id = clsidAsGuidString,
                    Path = packageInProcServerPath,
                    DisplayName = tagAsString,
                    ThreadingModel = threadingModel.Value
                });

                surrogateServer.Class = surrogateServerClass.ToArray();

                // Recording the Extensions object lets the shell handler pass attach handlers to
                // the same application.
                addedSurrogateServers[clsid.SubKey] = app.Extensions;
            }
        }

        private ST_ThreadingModelCom? MapThreadingModel(
            string threadingModelAsString)
        {
            // Examples of the mapping: "Apartment" gives sTA, while both "Free" and "MTA" give
            // mTA.
            ST_ThreadingModelCom? threadingModel = null;
            // The match ignores case. Any other value returns null, and the caller then skips the
            // CLSID.
            switch (threadingModelAsString.ToLowerInvariant())
            {
                case "both":
                    threadingModel = ST_ThreadingModelCom.both;
                    break;
                case "apartment":
                    threadingModel = ST_ThreadingModelCom.sTA;
                    break;
                case "mta":
                case "free":
                    threadingModel = ST_ThreadingModelCom.mTA;
                    break;
                case "mainsta":
                    threadingModel = ST_ThreadingModelCom.mainSTA;
                    break;
                case "neutral":
                    threadingModel = ST_ThreadingModelCom.neutral;
                    break;
            }

            return threadingModel;
        }

        /// <summary>
        /// T is the handler item type created when no usable one exists. extensionCategory is set
        /// on any new extension, and shellxSubKey selects ContextMenuHandlers or DragDropHandlers.
        /// </summary>
        private void HandleContextMenuHandler<T>(
            MsixBuildContext context,
            ST_ExtensionCategory_Desktop9 extensionCategory,
            string shellxSubKey,
            MsixRegistryTreeNode @class,
            IDictionary<string,
                CT_ApplicationExtensions> addedSurrogateServers) where T : CT_IContextMenuHandler_Desktop9, new()
        {
            // Builds a key such as
            // HKEY_LOCAL_MACHINE\SOFTWARE\Classes\.txt\shellex\ContextMenuHandlers from the class
            // node's full key.
            var shellx = context.RegistryContext.FindNode(
                Path.Combine(@class.Key, ShellexSubKey, shellxSubKey));

            if (shellx == null || shellx.Children.IsEmpty())
            {
                return;
            }

            // Each child is one named handler, and its nameless value holds the handler's CLSID.
            foreach (var contextMenuHandler in shellx.Children)
            {
                var clsidAsString = contextMenuHandler
                    .FindRegValueByName()?.Value?.ToString();

                CT_ApplicationExtensions windowsFileExplorerExtensions;
                // A handler is added only when its CLSID received a surrogate class in the first
                // pass. It goes into that same application's Extensions object.
                if (!clsidAsString.IsEmpty() &&
                    addedSurrogateServers.TryGetValue(
                        clsidAsString,
                        out windowsFileExplorerExtensions))
                {
                    var appendedExtensions = (windowsFileExplorerExtensions.Items.IsNotEmpty() ?
                        windowsFileExplorerExtensions.Items.ToList() :
                        new List<object>());

                    // Mirrors the ComServer reuse rule: the first Extension_Desktop9 whose T item
                    // already has handlers, or one with no Item. Otherwise a new extension is
                    // appended.
                    var appendedExtension = appendedExtensions
                        .Where(ext => ext is Extension_Desktop9)
                        .Select(ext => ext as Extension_Desktop9)
                        .Where(ext => 
                        {
                            if (ext.Item is T isInprocHandler)
                            {
                                var handlers = isInprocHandler.Items;
                                return (handlers ?? Enumerable.Empty<CT_ExtensionHandler_Desktop9>()).IsNotEmpty();
                            }

                            return (ext.Item == null);
                        })
                        .FirstOrDefault();

                    if (appendedExtension == null)
                    {
                        appendedExtension = new Extension_Desktop9();
                        appendedExtension.Category = extensionCategory;

                        appendedExtensions.Add(appendedExtension);
                        windowsFileExplorerExtensions.Items = appendedExtensions.ToArray();
                    }

                    var inprocHandlerItem = appendedExtension.Item as T;
                    if (inprocHandlerItem == null)
                    {
                        inprocHandlerItem = new T();
                        appendedExtension.Item = inprocHandlerItem;
                    }

                    var contextMenuHandlers = (inprocHandlerItem.Items.IsNotEmpty() ? 
                        inprocHandlerItem.Items.ToList() :
                        new List<CT_ExtensionHandler_Desktop9>());

                    // Type is the class subkey, so a handler registered under .txt gets Type
                    // ".txt".
                    contextMenuHandlers.Add(new CT_ExtensionHandler_Desktop9
                    {
                        Type = @class.SubKey,
                        Clsid = FormatClsid(clsidAsString, true)
                    });

                    inprocHandlerItem.Items = contextMenuHandlers.ToArray();
                }
            }
        }
    }
}
