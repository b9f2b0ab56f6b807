/*
 * Registers File Explorer context-menu entries for an MSIX package. For each requested menu it
 * finds or creates the manifest application for the target executable. It then adds a verb under a
 * fileExplorerContextMenus extension and a matching surrogate COM class under a comServer
 * extension, and writes the same entry to a ContextMenu.ini file. A freshly generated CLSID ties
 * the verb, the COM class and the ini entry together. The manifest model holds arrays, so each
 * level is copied to a list, extended and assigned back.
 */
using SelraTix.Commons;
using SelraTix.Msix.Package;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
namespace SelraTix.Msix.Builder;
internal class AddContextMenuOperation : IMsixBuildOperation
{
    public void Execute(MsixBuildContext context)
    {
        // With no menus the method returns at once: no ini file is built and neither the ini nor
        // the handler DLL is added to the package.
        if (context.Request.ContextMenu.IsEmpty())
        {
            return;
        }
        string contextMenuIni = Path.Combine(context.Request.BuildDirectory, "ContextMenu.ini");
        // One builder accumulates the entries of all menus, and Build is called once after the
        // loop.
        ContextMenuConfigFileBuilder configFileBuilder = ContextMenuConfigFileBuilder.Create(contextMenuIni);
        foreach (SelraTix.Package.ContextMenu contextMenu in context.Request.ContextMenu)
        {
            string executablePath;
            // With external content the manifest refers to the executable by file name only, so
            // C:\Tools\app.exe becomes app.exe, and no lookup against the packaged files is done.
            if (context.Request.AllowExternalContent)
            {
                executablePath = Path.GetFileName(contextMenu.Executable);
            }
            else
            {
                // Otherwise the request path is mapped to its path inside the package. The menu is
                // silently skipped when the file was not requested or is not yet in
                // FilesInPackage, which AddFilesOperation fills, so files must be added before
                // this operation runs.
                if (!context.FilesInRequest.TryGetValue(contextMenu.Executable, out executablePath))
                {
                    continue;
                }
                if (!context.FilesInPackage.Contains(executablePath))
                {
                    continue;
                }
            }
            List<CT_ApplicationsApplication> applications = context.Manifest.Applications != null ? context.Manifest.Applications.ToList() : new List<CT_ApplicationsApplication>();
            // The match on Executable ignores case, so several menus for one executable share one
            // application.
            CT_ApplicationsApplication application = applications.FirstOrDefault(app => app.Executable.Equals(executablePath, StringComparison.OrdinalIgnoreCase));
            string exeName = Path.GetFileNameWithoutExtension(contextMenu.Executable);
            if (application == null)
            {
                application = new CT_ApplicationsApplication();
                application.Id = MsixFormatHelpers.FormatApplicationId(context.Manifest, exeName);
                application.Executable = executablePath;
                // External-content applications are marked medium integrity and win32App, and the
                // Specified flags are what make the XML serializer emit these optional attributes;
                // packaged ones use the full-trust entry point instead.
                if (context.Request.AllowExternalContent)
                {
                    application.TrustLevel = ST_TrustLevel.mediumIL;
                    application.TrustLevelSpecified = true;
                    application.RuntimeBehavior = ST_RuntimeBehavior.win32App;
                    application.RuntimeBehaviorSpecified = true;
                }
                else
                {
                    application.EntryPoint = "Windows.FullTrustApplication";
                }
                applications.Add(application);
                MsixVisualElementHandler.AddVisualElement(context, application, exeName, exeName, null, null);
                // The manifest holds an array, so the extended list must be assigned back or the
                // new application is lost.
                context.Manifest.Applications = applications.ToArray();
            }
            if (application == null)
            {
                return;
            }
            if (application.Extensions == null)
            {
                application.Extensions = new CT_ApplicationExtensions();
            }
            List<object> extensions = application.Extensions.Items.IsNotEmpty() ? application.Extensions.Items.ToList() : new List<object>();
            // Only the first Extension16 whose item is empty or already a context-menu list is
            // reused; otherwise a new one with the fileExplorerContextMenus category is appended.
            Extension16 fileExplorerContextMenu = extensions.Where(ext => ext is Extension16).Select(ext => ext as Extension16).Where(ext => ext.Item == null || ext.Item is CT_FileExplorerContextMenus).FirstOrDefault();
            if (fileExplorerContextMenu == null)
            {
                fileExplorerContextMenu = new Extension16();
                fileExplorerContextMenu.Category = ST_ApplicationExtensionCategory_Desktop4.windows_fileExplorerContextMenus;
                extensions.Add(fileExplorerContextMenu);
            }
            if (fileExplorerContextMenu.Item == null)
            {
                fileExplorerContextMenu.Item = new CT_FileExplorerContextMenus();
            }
            string fileType;
            // AnyFileType, Directory and DirectoryBackground are written by their enum names, and
            // any other member becomes a dot plus its name. Menus with the same type string share
            // one ItemType, matched by exact, case-sensitive comparison.
            if (contextMenu.FileType == SelraTix.Package.ContextMenuType.AnyFileType || contextMenu.FileType == SelraTix.Package.ContextMenuType.Directory || contextMenu.FileType == SelraTix.Package.ContextMenuType.DirectoryBackground)
            {
                fileType = contextMenu.FileType.ToString();
            }
            else
            {
                fileType = string.Format(".{0}", contextMenu.FileType);
            }
            List<ItemType> itemTypes = fileExplorerContextMenu.Item.ItemType1.IsNotEmpty() ? fileExplorerContextMenu.Item.ItemType1.ToList() : new List<ItemType>();
            ItemType itemType = itemTypes.Where(i => string.Equals(i.Type, fileType)).FirstOrDefault();
            if (itemType == null)
            {
                itemType = new ItemType();
                itemType.Type = fileType;
                itemTypes.Add(itemType);
            }
            List<ItemTypeVerb> verbs = itemType.Verb.IsNotEmpty() ? itemType.Verb.ToList() : new List<ItemTypeVerb>();
            // The same new upper-case GUID is used for the verb, the surrogate class and the ini
            // entry, which links the Explorer verb to its handler.
            var clsid = Guid.NewGuid().ToString().ToUpper();
            // The verb Id is formatted with the verbs already on this item type passed in.
            ItemTypeVerb verb = new ItemTypeVerb()
            {
                Id = MsixFormatHelpers.FormatVerbId(verbs, contextMenu.Name),
                Clsid = clsid,
            };
            verbs.Add(verb);
            // Assigning the arrays back, inner first, is what stores the new verb and item type in
            // the manifest model.
            itemType.Verb = verbs.ToArray();
            fileExplorerContextMenu.Item.ItemType1 = itemTypes.ToArray();
            // The COM server extension is reused on the same terms: the first plain Extension
            // whose item is empty or a CT_ComServer.
            Extension comserverExtension = extensions.Where(ext => ext is Extension).Select(ext => ext as Extension).Where(ext => ext.Item == null || ext.Item is CT_ComServer).FirstOrDefault();
            if (comserverExtension == null)
            {
                comserverExtension = new Extension();
                comserverExtension.Category = ST_ExtensionCategory_Com.windows_comServer;
                extensions.Add(comserverExtension);
            }
            if (comserverExtension.Item == null)
            {
                comserverExtension.Item = new CT_ComServer();
            }
            CT_ComServer comserver = comserverExtension.Item as CT_ComServer;
            List<CT_SurrogateServer> surrogateServers = comserver.SurrogateServer.IsNotEmpty() ? comserver.SurrogateServer.ToList() : new List<CT_SurrogateServer>();
            // There is one surrogate server per executable name, matched by display name; app.exe
            // gives "app Context Menu", and each further menu for that executable adds another
            // class to it.
            var surrogateServerName = $"{exeName} Context Menu";
            CT_SurrogateServer surrogateServer = surrogateServers.Where(s => string.Equals(s.DisplayName, surrogateServerName)).FirstOrDefault();
            if (surrogateServer == null)
            {
                surrogateServer = new CT_SurrogateServer();
                surrogateServer.DisplayName = $"{exeName} Context Menu";
                surrogateServers.Add(surrogateServer);
            }
            List<CT_SurrogateClass> classes = surrogateServer.Class.IsNotEmpty() ? surrogateServer.Class.ToList() : new List<CT_SurrogateClass>();
            CT_SurrogateClass @class = new CT_SurrogateClass();
            @class.Id = clsid;
            // Every class points at the one handler DLL, copied to the package root below, with
            // the single-threaded apartment model.
            @class.Path = "SelraTix.Windows.ContextMenu.dll";
            @class.ThreadingModel = ST_ThreadingModelCom.STA;
            classes.Add(@class);
            surrogateServer.Class = classes.ToArray();
            comserver.SurrogateServer = surrogateServers.ToArray();
            // Writing the extensions array back stores both the context-menu and COM server
            // extensions on the application.
            application.Extensions.Items = extensions.ToArray();
            configFileBuilder.WriteClsid(clsid);
            configFileBuilder.WriteTitle(contextMenu.Name);
            // Icon and executable are written as package paths when they are requested files
            // present in the package; otherwise the raw request values go into the ini unchanged.
            if (contextMenu.Icon.IsNotEmpty() && context.FilesInRequest.TryGetValue(contextMenu.Icon, out string iconFullpath) && context.FilesInPackage.Contains(iconFullpath))
            {
                configFileBuilder.WriteIcon(iconFullpath);
            }
            else
            {
                configFileBuilder.WriteIcon(contextMenu.Icon);
            }
            if (context.FilesInRequest.TryGetValue(contextMenu.Executable, out string executableFullpath) && context.FilesInPackage.Contains(executableFullpath))
            {
                configFileBuilder.WriteExecutable(executableFullpath);
            }
            else
            {
                configFileBuilder.WriteExecutable(contextMenu.Executable);
            }
            configFileBuilder.WriteArguments(contextMenu.Arguments);
            configFileBuilder.WriteCondition(contextMenu.Condition);
            configFileBuilder.WriteNewLine();
        }
        configFileBuilder.Build();
        // With external content this operation packages neither file. Otherwise the ini and the
        // DLL, taken from the entry assembly's directory, go to the package root under fixed
        // names.
        if (!context.Request.AllowExternalContent)
        {
            context.PackageWriter?.AddFile(contextMenuIni, "ContextMenu.ini");
            string contextMenuDllPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "SelraTix.Windows.ContextMenu.dll");
            context.PackageWriter?.AddFile(contextMenuDllPath, "SelraTix.Windows.ContextMenu.dll");
        }
    }
}
