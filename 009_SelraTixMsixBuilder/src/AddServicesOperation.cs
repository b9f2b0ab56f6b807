/*
 * Turns Windows services into packaged service declarations in the manifest. Services come from
 * two sources: subkeys under the Services key of the captured registry, converted from their
 * values, and services listed in the request, which are appended after them. Each service whose
 * executable was written to the package becomes a new full-trust application with a service
 * extension. It also gets a COM server extension when an AppID entry in the captured registry
 * names it as its LocalService. If at least one service was added, the two service custom
 * capabilities are appended to the manifest.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Msix.Package;
using SelraTix.Package;

namespace SelraTix.Msix.Builder
{
    internal class AddServicesOperation : IMsixBuildOperation
    {
        /// <summary>
        /// Each subkey of this key describes one service, and the subkey name becomes the service
        /// name.
        /// </summary>
        private const string ServiceInstallRegKey = "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services";
        private const string ImagePathRegValue = "ImagePath";
        private const string DisplayNameRegValue = "DisplayName";
        private const string StartRegValue = "Start";
        private const string ObjectNameRegVal = "ObjectName";
        private const string DescriptionRegVal = "Description";
        private const string LocalServiceRegVal = "LocalService";

        /// <summary>
        /// AppID roots searched for LocalService values that link a COM class id to a service name;
        /// they are read in this order.
        /// </summary>
        private static readonly IReadOnlyCollection<string> AppIdKeys = new List<string>
        {
            "HKEY_LOCAL_MACHINE\\SOFTWARE\\Classes\\AppID",
            "HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\Classes\\AppID",
            "HKEY_CURRENT_USER\\SOFTWARE\\Classes\\AppID"
        }.AsReadOnly();

        /// <summary>
        /// Converts a service's start account to the manifest value; ProcessService falls back to
        /// localSystem when there is no account.
        /// </summary>
        private static readonly IReadOnlyDictionary<ServiceStartAccount, ST_StartAccount1> StartAccountMapping =
        new Dictionary<ServiceStartAccount, ST_StartAccount1>
        {
            [ServiceStartAccount.LocalSystem] = ST_StartAccount1.localSystem,
            [ServiceStartAccount.NetworkService] = ST_StartAccount1.networkService,
            [ServiceStartAccount.LocalService] = ST_StartAccount1.localService
        }.AsReadOnly();

        /// <summary>
        /// Maps the registry ObjectName string to a start account. The lookup is case-sensitive, so
        /// other spellings or custom accounts give no start account.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, ServiceStartAccount> StartAccountRegistryMapping =
            new Dictionary<string, ServiceStartAccount>
            {
                ["LocalSystem"] = ServiceStartAccount.LocalSystem,
                ["NT AUTHORITY\\NetworkService"] = ServiceStartAccount.NetworkService,
                ["NT AUTHORITY\\LocalService"] = ServiceStartAccount.LocalService
            }.AsReadOnly();

        private static readonly IReadOnlyDictionary<ServiceStartupType, ST_StartupType> StartupTypeMapping =
            new Dictionary<ServiceStartupType, ST_StartupType>
            {
                [ServiceStartupType.Auto] = ST_StartupType.auto,
                [ServiceStartupType.Manual] = ST_StartupType.manual,
                [ServiceStartupType.Disabled] = ST_StartupType.disabled
            }.AsReadOnly();

        /// <summary>
        /// Registry Start values 2, 3 and 4 map to auto, manual and disabled; any other value gives
        /// no startup type.
        /// </summary>
        private static readonly IReadOnlyDictionary<int, ServiceStartupType> StartupTypeRegistryMapping = new Dictionary<int, ServiceStartupType>
        {
            [2] = ServiceStartupType.Auto,
            [3] = ServiceStartupType.Manual,
            [4] = ServiceStartupType.Disabled
        }.AsReadOnly();

        public void Execute(MsixBuildContext context)
        {
            // Gathered first so that each service can be checked for a matching COM registration
            // while it is processed.
            var localServices = this.GatherLocalServices(context);

            var servicesRegNode = context.RegistryContext.FindNode(ServiceInstallRegKey);

            var services = new List<Service>();
            if (servicesRegNode is not null && servicesRegNode.Children.IsNotEmpty())
            {
                foreach (var serviceRegNode in servicesRegNode.Children)
                {
                    // Subkeys without a usable ImagePath come back null and are skipped.
                    var service = this.ConvertRegistryToService(context, serviceRegNode);
                    if (service is not null)
                    {
                        services.Add(service);
                    }
                }
            }

            if (context.Request.Services.IsNotEmpty())
            {
                services.AddRange(context.Request.Services);
            }

            if (services.IsEmpty())
            {
                return;
            }

            context.ProgressCallback.SetMessage("Adding services...");

            var added = false;
            foreach (var service in services)
            {
                // Every service is processed even after one succeeds; added records whether any of
                // them did.
                added |= this.ProcessService(context, service, localServices);
            }

            if (added)
            {
                // Capabilities are created when missing, and existing custom capabilities are kept
                // ahead of the two appended service capabilities.
                var capabilities = context.Manifest.Capabilities ?? new CT_Capabilities();
                context.Manifest.Capabilities = capabilities;

                var caps = (capabilities.CustomCapabilityChoice is not null)
                    ? capabilities.CustomCapabilityChoice.ToList()
                    : new List<object>();

                caps.Add(new Capability2() { Name = MsixFormatHelpers.LocalSystemServicesCapability });
                caps.Add(new Capability2() { Name = MsixFormatHelpers.PackagedServicesCapability });
                capabilities.CustomCapabilityChoice = caps.ToArray();
            }
        }

        /// <summary>
        /// Returns null, which makes the caller skip the subkey, when ImagePath is missing or empty
        /// or yields no executable token.
        /// </summary>
        private Service ConvertRegistryToService(MsixBuildContext context, MsixRegistryTreeNode node)
        {
            var imagePathRegValue = node.FindRegValueByName(AddServicesOperation.ImagePathRegValue);
            if (imagePathRegValue is null || imagePathRegValue.Value.IsEmpty())
            {
                return null;
            }

            // ImagePath is split like a command line, so a quoted path containing spaces stays one
            // token, and that first token is the executable.
            var args = CommandLineToArg.Convert(imagePathRegValue.Value.ToString());
            if (args.IsEmpty())
            {
                return null;
            }

            var executable = args[0];
            if (executable.IsEmpty())
            {
                return null;
            }

            var service = new Service();
            service.Name = node.SubKey;
            // Variables are expanded from the building process's environment, so %SystemRoot%
            // becomes that machine's Windows folder. ProcessService looks up this expanded path in
            // FilesInRequest.
            service.Executable = System.Environment.ExpandEnvironmentVariables(executable);
            service.DisplayName = node.FindRegValueByName(AddServicesOperation.DisplayNameRegValue)?.Value?.ToString();
            service.Description = node.FindRegValueByName(AddServicesOperation.DescriptionRegVal)?.Value?.ToString();
            // A missing Start value becomes 0, which is not in the map, so the startup type stays
            // null.
            service.StartupType = StartupTypeRegistryMapping.TryGetValue(
                node.FindRegValueByName(AddServicesOperation.StartRegValue)?.Value?.ToInt() ?? 0,
                out var startupType) ? startupType : null;
            var objectName = node.FindRegValueByName(AddServicesOperation.ObjectNameRegVal)?.Value?.ToString();
            service.StartAccount = objectName.IsNotEmpty() && StartAccountRegistryMapping.TryGetValue(
                objectName,
                out var startAccount) ? startAccount : null;
            // Arguments are taken from the full ImagePath text relative to the unexpanded
            // executable token.
            service.Arguments = MsixHelpers.ExtractCommandArgs(context, executable, imagePathRegValue.Value.ToString());

            return service;
        }

        /// <summary>
        /// Returns false without touching the manifest when the executable is not in the request,
        /// or when its package path was not written to the package.
        /// </summary>
        private bool ProcessService(MsixBuildContext context, Service service, IDictionary<string, string> localServices)
        {
            if (!context.FilesInRequest.TryGetValue(service.Executable, out var packageExecutable))
            {
                return false;
            }

            if (!context.FilesInPackage.Contains(packageExecutable))
            {
                return false;
            }

            // The array is copied, extended and reassigned at the end, so each successful call
            // adds exactly one application.
            var applications = (context.Manifest.Applications is not null)
                ? context.Manifest.Applications.ToList()
                : new List<CT_ApplicationsApplication>();

            var application = new CT_ApplicationsApplication();
            // The application id is derived from the manifest and the service name.
            application.Id = MsixFormatHelpers.FormatApplicationId(context.Manifest, service.Name);
            application.Executable = packageExecutable;
            application.EntryPoint = "Windows.FullTrustApplication";
            applications.Add(application);

            var serviceFilename = Path.GetFileNameWithoutExtension(service.Executable);
            var displayName = !string.IsNullOrEmpty(service.DisplayName) ? service.DisplayName : serviceFilename;
            var description = !string.IsNullOrEmpty(service.Description) ? service.Description : serviceFilename;
            // Display name and description fall back to the executable's file name without
            // extension, so C:\Svc\agent.exe gives 'agent'. ST_AppListEntry.none keeps the entry
            // out of the app list.
            MsixVisualElementHandler.AddVisualElement(context, application, displayName, description, null,
                IconSource.FromPath(service.Executable, false), ST_AppListEntry.none);

            var extensions = application.Extensions ?? new CT_ApplicationExtensions();
            application.Extensions = extensions;

            var existingExtensions = (extensions.Items is not null) ? extensions.Items.ToList() : new List<object>();

            var extension = new Extension20();
            extension.Category = ST_ExtensionCategory_Desktop6.windows_service;
            extension.Executable = packageExecutable;
            extension.EntryPoint = "Windows.FullTrustApplication";

            var svcElem = new CT_Service();
            svcElem.Name = service.Name;
            // An unset or unmapped startup type defaults to auto, and an unset or unmapped account
            // defaults to localSystem.
            svcElem.StartupType = service.StartupType != null && StartupTypeMapping.TryGetValue(service.StartupType, out var startupType) ? startupType : ST_StartupType.auto;
            svcElem.StartAccount = service.StartAccount != null && StartAccountMapping.TryGetValue(service.StartAccount, out var startAccount) ? startAccount : ST_StartAccount1.localSystem;
            svcElem.Arguments = service.Arguments;
            extension.Item = svcElem;
            existingExtensions.Add(extension);

            // A COM server entry is added only when an AppID LocalService value matches this
            // service name exactly, since the lookup is case-sensitive. The AppID subkey name then
            // becomes the class id.
            if (localServices is not null && localServices.TryGetValue(service.Name, out var localServiceClsid))
            {
                var comExtension = new Extension14();
                comExtension.Category = ST_ExtensionCategory_Com.windows_comServer;
                var comServer = new CT_ComServer1();
                comServer.ItemsElementName = new[] { ItemsChoiceType1.service };
                var svcServer = new CT_ServiceServer();
                svcServer.ServiceName = service.Name;
                var svcClass = new CT_ExeServerClass();
                svcClass.Id = MsixFormatHelpers.FormatClsid(localServiceClsid, false);
                comServer.Items = new[] { svcServer };
                svcServer.Class = new[] { svcClass };
                comExtension.Item = comServer;
                existingExtensions.Add(comExtension);
            }

            extensions.Items = existingExtensions.ToArray();

            context.Manifest.Applications = applications.ToArray();

            return true;
        }

        /// <summary>
        /// Builds a map from service name to AppID subkey name across all three AppID roots. An
        /// AppID counts only when it has a non-empty LocalService value and no default value. When
        /// several AppIDs name the same service, the last one read overwrites the earlier ones.
        /// </summary>
        private IDictionary<string, string> GatherLocalServices(MsixBuildContext context)
        {
            var localServices = new Dictionary<string, string>();

            foreach (var appIdKey in AppIdKeys)
            {
                var appIdRegTreeNode = context.RegistryContext.FindNode(appIdKey);

                if (appIdRegTreeNode is not null && appIdRegTreeNode.Children.IsNotEmpty())
                {
                    foreach (var serviceRegTreeNode in appIdRegTreeNode.Children)
                    {
                        var localServiceRegVal = serviceRegTreeNode.FindRegValueByName(AddServicesOperation.LocalServiceRegVal);
                        if (localServiceRegVal is not null && localServiceRegVal.Value.IsNotEmpty())
                        {
                            var defaultRegVal = serviceRegTreeNode.FindRegValueByName(null);
                            if (defaultRegVal is null || defaultRegVal.Value.IsEmpty())
                            {
                                localServices[localServiceRegVal.Value.ToString()] = serviceRegTreeNode.SubKey;
                            }
                        }
                    }
                }
            }

            return localServices;
        }
    }
}
