/*
 * Turns Windows services found in the captured registry into packaged service declarations in the
 * manifest. Execute first collects the AppID entries that name a LocalService, then walks each
 * subkey under the services key. ProcessServices adds an application with a windows-service
 * extension for each service whose ImagePath executable was added to the package, and adds a COM
 * server extension when an AppID points at that service. When at least one service was added, the
 * custom capabilities for packaged and local-system services are appended to the manifest.
 */
using SelraTix.Msix.Package;
using SelraTix.Tpw;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelraTix.Msix.Builder
{
    internal class AddServicesOperation : IMsixBuildOperation
    {
        private const string ServiceInstallRegKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services";

        private const string ImagePathRegValue = "ImagePath";

        private const string DisplayNameRegValue = "DisplayName";

        private const string StartRegValue = "Start";

        private const string ObjectNameRegVal = "ObjectName";

        private const string DescriptionRegVal = "Description";

        private const string LocalServiceRegVal = "LocalService";

        /// <summary>
        /// The machine-wide, 32-bit-view and per-user AppID locations are all merged into one
        /// lookup.
        /// </summary>
        private static readonly IReadOnlyCollection<string> AppIdKeys = new List<string>
        {
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\AppID",
            @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Classes\AppID",
            @"HKEY_CURRENT_USER\SOFTWARE\Classes\AppID"
        }.AsReadOnly();

        /// <summary>
        /// Maps the service ObjectName value to a start account. Matching is exact and
        /// case-sensitive, and any unmapped value falls back to local system in ProcessServices.
        /// </summary>
        private static readonly IDictionary<string, ST_StartAccount1> StartAccountMapping = new Dictionary<string, ST_StartAccount1>
        {
            { "LocalSystem", ST_StartAccount1.localSystem },
            { @"NT AUTHORITY\NetworkService", ST_StartAccount1.networkService },
            { @"NT AUTHORITY\LocalService", ST_StartAccount1.localService }
        };

        /// <summary>
        /// Keys are service Start registry values: 2 automatic, 3 on demand, 4 disabled. Values 0
        /// and 1 are not listed, so they end up as automatic.
        /// </summary>
        private static readonly IDictionary<int, ST_StartupType> StartupTypeMapping = new Dictionary<int, ST_StartupType>
        {
            { 2, ST_StartupType.auto },
            { 3, ST_StartupType.manual },
            { 4, ST_StartupType.disabled }
        };

        public void Execute(MsixBuildContext context)
        {
            var localServices = GatherLocalServices(context);
            var serviceNode = context.RegistryContext.FindNode(ServiceInstallRegKey);
            if (serviceNode != null && serviceNode.Children.IsNotEmpty())
            {
                var changes = false;
                foreach (var node in serviceNode.Children)
                {
                    // The bitwise OR still calls ProcessServices for every node, where a
                    // short-circuit OR would stop after the first success.
                    changes |= ProcessServices(context, node, localServices);
                }

                if (changes)
                {
                    // Existing custom capabilities are kept; the two new ones are appended to a
                    // copy, and the copy replaces the array.
                    var capabilities = context.Manifest.Capabilities ?? new CT_Capabilities();
                    context.Manifest.Capabilities = capabilities;
                    var choices = capabilities.CustomCapabilityChoice != null
                        ? capabilities.CustomCapabilityChoice.ToList()
                        : new List<object>();
                    choices.Add(new Capability2
                    {
                        Name = MsixFormatHelpers.LocalSystemServicesCapability
                    });
                    choices.Add(new Capability2
                    {
                        Name = MsixFormatHelpers.PackagedServicesCapability
                    });
                    capabilities.CustomCapabilityChoice = choices.ToArray();
                }
            }
        }

        private bool ProcessServices(MsixBuildContext context, MsixRegistryTreeNode node, IDictionary<string, string> localServices)
        {
            // Returns false and leaves the manifest untouched for any service without a usable
            // ImagePath, or whose executable is not in the package.
            var imagePathRegItem = node.FindRegValueByName(ImagePathRegValue);
            if (imagePathRegItem == null || imagePathRegItem.Value.IsEmpty())
            {
                return false;
            }

            // ImagePath is split like a command line, so a quoted path containing spaces stays one
            // element, and the executable is the first element.
            var imagePathValues = CommandLineToArg.Convert(imagePathRegItem.Value.ToString()!);
            if (imagePathValues.IsEmpty())
            {
                return false;
            }

            var executableFilePath = imagePathValues[0];
            if (executableFilePath.IsEmpty())
            {
                return false;
            }

            // FilesInRequest is keyed by expanded paths, so a value such as %SystemRoot%\x.exe
            // must be expanded before the lookup. The result is the executable's path inside the
            // package.
            var expandedExecutableFilePath = Environment.ExpandEnvironmentVariables(executableFilePath);

            if (!context.FilesInRequest.TryGetValue(expandedExecutableFilePath, out var executabePathTransformed))
            {
                return false;
            }

            // The file must have been added to the package, not only requested.
            if (!context.FilesInPackage.Contains(executabePathTransformed))
            {
                return false;
            }

            var displayNameRegItem = node.FindRegValueByName(DisplayNameRegValue);
            var startTypeRegItem = node.FindRegValueByName(StartRegValue);
            var serviceAccountRegItem = node.FindRegValueByName(ObjectNameRegVal);
            var descriptionRegItem = node.FindRegValueByName(DescriptionRegVal);

            //register as application
            var applications = context.Manifest.Applications != null ? context.Manifest.Applications.ToList() : new List<CT_ApplicationsApplication>();
            var application = new CT_ApplicationsApplication();
            application.Id = MsixFormatHelpers.FormatApplicationId(context.Manifest, node.SubKey);
            application.Executable = executabePathTransformed;
            application.EntryPoint = "Windows.FullTrustApplication";
            applications.Add(application);

            // The executable's base name stands in for a missing or empty display name and
            // description; for example, C:\Svc\svc.exe gives svc.
            var serviceDefaultName = Path.GetFileNameWithoutExtension(expandedExecutableFilePath);
            var displayNameText = GetDisplayNameAndDescription(displayNameRegItem, serviceDefaultName);
            var descriptionText = GetDisplayNameAndDescription(descriptionRegItem, serviceDefaultName);
            //since service installation does not contain things like logos and descriptions, we can add some ones
            MsixVisualElementHandler.AddVisualElement(context, application, displayNameText, descriptionText, null, expandedExecutableFilePath, 0, ST_AppListEntry.none);

            var extenstionArr = application.Extensions ?? new CT_ApplicationExtensions();
            application.Extensions = extenstionArr;
            //this will be the extensions' list of current application
            var extensions = extenstionArr.Items != null ? extenstionArr.Items.ToList() : new List<object>();

            //there will be 2-3 services:
            //a) application itself
            //b) service as such
            //c) com-server, which starts this service if it's ok
            var windowsServiceExtension = new Extension20
            {
                Category = ST_ExtensionCategory_Desktop6.windowsservice,
                Executable = executabePathTransformed,
                EntryPoint = "Windows.FullTrustApplication"
            };
            var windowsService = new CT_Service();
            windowsService.Name = node.SubKey;
            //note the null: this is really nullable!
            int? startMode = startTypeRegItem?.Value?.ToInt();
            windowsService.StartupType = StartupTypeMapping.TryGetValue(startMode ?? 0, out var finalStartup)
                ? finalStartup
                : ST_StartupType.auto;
            var finalStartAccountStr = serviceAccountRegItem?.Value?.ToString();
            // Example: NT AUTHORITY\NetworkService maps to networkService, while a named user
            // account or a missing value gives localSystem.
            windowsService.StartAccount =
                finalStartAccountStr.IsNotEmpty() && StartAccountMapping.TryGetValue(finalStartAccountStr, out var finalAccount)
                    ? finalAccount
                    : ST_StartAccount1.localSystem;
            // Arguments are taken from the raw ImagePath, using the unexpanded executable path
            // found in it.
            windowsService.Arguments = MsixHelpers.ExtractCommandArgs(context, executableFilePath, imagePathRegItem.Value.ToString()!);
            windowsServiceExtension.Item = windowsService;
            extensions.Add(windowsServiceExtension);

            // localServices maps a service name to the AppID subkey that names it, so a match
            // means the service is also exposed as a COM server.
            if (localServices.TryGetValue(node.SubKey, out var clsidValue))
            {
                var comServerExtension = new Extension14();
                comServerExtension.Category = ST_ExtensionCategory_Com.windowscomServer;

                var comServer = new CT_ComServer1();
                comServer.ItemsElementName = new[] { ItemsChoiceType1.ServiceServer };
                var serviceServer = new CT_ServiceServer();
                serviceServer.ServiceName = node.SubKey;
                var serviceClass = new CT_ExeServerClass();
                // The AppID subkey name is used as the class id, formatted without braces.
                serviceClass.Id = MsixFormatHelpers.FormatClsid(clsidValue, isCurly: false);
                comServer.Items = new[] { serviceServer };
                serviceServer.Class = new[] { serviceClass };
                comServerExtension.Item = comServer;
                extensions.Add(comServerExtension);
            }

            //save it back!
            extenstionArr.Items = extensions.ToArray();
            // The new application was added to a copy of the list, so the array must be replaced
            // for it to appear in the manifest.
            context.Manifest.Applications = applications.ToArray();
            return true;
        }

        private IDictionary<string, string> GatherLocalServices(MsixBuildContext context)
        {
            // Keys are LocalService values and values are AppID subkey names. If several AppID
            // entries name the same service, the one scanned last wins.
            var result = new Dictionary<string, string>();
            foreach (var appIdKey in AppIdKeys)
            {
                var appIdNode = context.RegistryContext.FindNode(appIdKey);
                if (appIdNode != null && !appIdNode.Children.IsEmpty())
                {
                    foreach (var appIdSubkey in appIdNode.Children)
                    {
                        var localServiceRegItem = appIdSubkey.FindRegValueByName(LocalServiceRegVal);
                        if (localServiceRegItem != null && !localServiceRegItem.Value.IsEmpty())
                        {
                            // Passing null looks up the subkey's default value. The entry is
                            // recorded only when that value is absent or empty.
                            var defaultValueRegItem = appIdSubkey.FindRegValueByName(null);
                            if (defaultValueRegItem == null || !defaultValueRegItem.Value.IsNotEmpty())
                            {
                                result[localServiceRegItem.Value.ToString()!] = appIdSubkey.SubKey;
                            }
                        }
                    }
                }
            }
            return result;
        }

        private string GetDisplayNameAndDescription(MsixRegistryItem? item, string defaultValue)
        {
            // Returns the registry value as text, or the fallback when the item, its value or its
            // text is null or empty.
            var valueText = item?.Value?.ToString();
            if (!valueText.IsNotEmpty())
            {
                return defaultValue;
            }
            return valueText;
        }
    }
}
