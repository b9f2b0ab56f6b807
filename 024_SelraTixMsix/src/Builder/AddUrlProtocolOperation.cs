/*
 * Turns URL protocol registrations in the captured Classes branches into windows.protocol
 * extensions on package applications. Protocols come from class keys carrying a "URL Protocol"
 * value, or from classes named as clients under URLAssociations keys in the Clients branch, which
 * CollectUrlProtocolClients gathers first. Each class's shell\open\command picks or creates the
 * application whose executable handles the protocol, and supplies the protocol parameters. A
 * protocol name is emitted at most once, so a name found under the user hive is not repeated from
 * the machine hive.
 */
using SelraTix.Commons;
using SelraTix.Msix.Package;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace SelraTix.Msix.Builder
{
    internal class AddUrlProtocolOperation : IMsixBuildOperation
    {
        private const string HKCUClasses = @"HKEY_CURRENT_USER\SOFTWARE\Classes";
        private const string HKLMClasses = @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes";
        private const string ClientsKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Clients";
        private const string UrlProtocolValue = "Url Protocol";
        private const string CommandSubKey = @"shell\open\command";
        private const string URLAssociationsSubKey = "URLAssociations";
        private const string DefaultIconSubKey = "DefaultIcon";

        /// <summary>
        /// Walked in this order, so when both hives define a protocol the HKCU one wins and the
        /// later duplicate is dropped.
        /// </summary>
        private static readonly ICollection<string> ClassesKeys = new List<string>
        {
            HKCUClasses,
            HKLMClasses,
        };

        public void Execute(MsixBuildContext context)
        {
            var urlProtocolsAndClients = CollectUrlProtocolClients(context);
            // Holds lower-cased protocol names; every name is lower-cased before it is checked or
            // added, so a case-sensitive set is enough.
            var addedProtocolNames = new HashSet<string>();

            foreach (var classesKey in ClassesKeys)
            {
                var regNode = context.RegistryContext.FindNode(classesKey);
                if (regNode == null || regNode.Children.IsEmpty()) continue;
                foreach (var child in regNode.Children)
                {
                    // Keys starting with a dot are file extension associations, not protocol or
                    // client classes.
                    if (child.SubKey.StartsWith(".")) continue;

                    var urlProtocolInfos = new List<UrlProtocolInfo>();
                    // A key with a "URL Protocol" value names itself as the protocol. Otherwise
                    // the key name is looked up as a client, and each protocol mapped to it is
                    // used, with the protocol name also serving as its display name.
                    if (child.FindRegValueByName(UrlProtocolValue).IsNotEmpty())
                    {
                        urlProtocolInfos.Add(new UrlProtocolInfo(child.SubKey, child.SubKey));
                    }
                    else
                    {
                        var clientProtocols = from client in urlProtocolsAndClients[child.SubKey]
                                              select new UrlProtocolInfo(client, client);
                        urlProtocolInfos.AddRange(clientProtocols);
                    }

                    urlProtocolInfos.RemoveAll(info => addedProtocolNames.Contains(info.Name.ToLower()));
                    if (urlProtocolInfos.IsEmpty()) continue;

                    // If the default command value is missing, or cannot be split into a packaged
                    // executable and arguments, the class is skipped. Its protocols then stay
                    // unrecorded, so a later hive can still add them.
                    var commandRegNode = context.RegistryContext.FindNode(Path.Combine(child.Key, CommandSubKey));
                    if (commandRegNode == null) continue;

                    var command = commandRegNode.FindRegValueByName(null)?.Value?.ToString();
                    if (command.IsEmpty()) continue;

                    var commandInfo = MsixHelpers.ExtractCommandExecutableAndArgs(context, command);
                    if (commandInfo == null) continue;

                    var executableExpanded = commandInfo.ExecutableExpanded;
                    var commandExecutableTransformed = commandInfo.ExecutableTransformed;
                    var commandArgs = commandInfo.Args;

                    // 'Executable' value must match that of the 'Package/Applications/Application> element 
                    // which gets created later on while processing custom extensions
                    // <https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-application>
                    var applications = context.Manifest.Applications is not null ? context.Manifest.Applications.ToList() : [];
                    // Reuses an application with this executable, whatever its letter case.
                    // Otherwise it creates a full-trust application, because each protocol needs
                    // an application that launches its command.
                    var application = applications.FirstOrDefault(app => app.Executable.Equals(commandExecutableTransformed, StringComparison.OrdinalIgnoreCase));
                    if (application == null)
                    {
                        // The Id is derived from the executable file name without extension; for
                        // example, a transformed path ending in tool.exe passes "tool" to
                        // FormatApplicationId.
                        var executableWithoutExt = Path.GetFileNameWithoutExtension(commandExecutableTransformed);
                        application = new CT_ApplicationsApplication();
                        application.Id = MsixFormatHelpers.FormatApplicationId(context.Manifest, executableWithoutExt);
                        application.Executable = commandExecutableTransformed;
                        application.EntryPoint = "Windows.FullTrustApplication";
                        applications.Add(application);
                    }

                    // we need to make sure the corresponding application section
                    // contains a "VisualElement" section, otherwise the generated
                    // package is invalid
                    if (application.VisualElementsChoice == null)
                    {
                        // obtain product name
                        var versionInfo = FileVersionInfo.GetVersionInfo(executableExpanded);

                        MsixVisualElementHandler.AddVisualElement(
                            context,
                            application,
                            versionInfo.ProductName,
                            versionInfo.ProductName,
                            null,
                            executableExpanded,
                            0,
                            ST_AppListEntry.none);
                    }

                    // Existing extensions are kept; the new protocol extensions are appended and
                    // the array is replaced afterwards.
                    var applicationExtensions = application.Extensions ?? new CT_ApplicationExtensions();
                    application.Extensions = applicationExtensions;
                    var existingApplicationExtensions = applicationExtensions.Items != null ?
                        applicationExtensions.Items.ToList() : new List<object>();

                    // The logo is read once per class key and shared by all of its protocols. It
                    // is named after the first protocol, and is null when the key has no usable
                    // DefaultIcon.
                    var appLogo = TryAddLogo(context, child.Key, urlProtocolInfos[0].Name);

                    foreach (var urlProtocolInfo in urlProtocolInfos)
                    {
                        var newExtension = new Extension8();
                        newExtension.Category = ST_ApplicationExtensionCategory_Uap3.windowsprotocol;
                        newExtension.ItemElementName = ItemChoiceType1.Protocol;

                        var protocol = new CT_Protocol1();
                        // The lower-cased name goes into addedProtocolNames right away, so later
                        // classes and hives skip it.
                        protocol.Name = urlProtocolInfo.Name.ToLower();
                        addedProtocolNames.Add(protocol.Name);
                        protocol.Parameters = commandArgs;
                        protocol.DisplayName = urlProtocolInfo.DisplayName;
                        protocol.Logo = appLogo;

                        newExtension.Item = protocol;

                        existingApplicationExtensions.Add(newExtension);
                    }

                    applicationExtensions.Items = existingApplicationExtensions.ToArray();
                    // Reassigned on every iteration, because a newly created application exists
                    // only in the list copy until this line.
                    context.Manifest.Applications = applications.ToArray();
                }
            }
        }

        /// <summary>
        /// Returns the asset reference from MsixAssetHandler.AddAsset for the DefaultIcon default
        /// value, or null when that key is absent or ReadIconTarget yields nothing.
        /// </summary>
        private string TryAddLogo(MsixBuildContext context, string classKey, string defaultLogoName)
        {
            var node = context.RegistryContext.FindNode(Path.Combine(classKey, DefaultIconSubKey));
            if (node != null)
            {
                var iconTarget = MsixHelpers.ReadIconTarget(node.FindRegValueByName(null)?.Value?.ToString());
                if (iconTarget != null)
                {
                    return MsixAssetHandler.AddAsset(context, iconTarget.Path, iconTarget.Location,
                        defaultLogoName, null);
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the whole Clients branch and, under every key named URLAssociations at any depth,
        /// reads each value as a protocol name mapped to a client class name. The result is keyed
        /// by client so Execute can look protocols up by class key name. Values with an empty name
        /// or empty data are ignored.
        /// </summary>
        private MultiMap<string, string> CollectUrlProtocolClients(MsixBuildContext context)
        {
            var result = new MultiMap<string, string>();

            var regNode = context.RegistryContext.FindNode(ClientsKey);
            if (regNode == null) return result;

            regNode.WalkTreeDownWithAction(node =>
            {
                if (URLAssociationsSubKey.Equals(node.SubKey, StringComparison.OrdinalIgnoreCase))
                {
                    foreach (var regItem in node.Items)
                    {
                        var protocolName = regItem.Name;
                        var clientName = regItem.Value?.ToString();
                        if (!protocolName.IsEmpty() && !clientName.IsEmpty())
                        {
                            result.Put(clientName, protocolName);
                        }
                    }
                }
            });

            return result;
        }

        /// <summary>
        /// Name becomes the lower-cased protocol name and DisplayName is used unchanged; Execute
        /// gives both the same string.
        /// </summary>
        private class UrlProtocolInfo
        {
            public UrlProtocolInfo(string name, string displayName)
            {
                Name = name;
                DisplayName = displayName;
            }

            public string Name { get; }
            public string DisplayName { get; }
        }
    }
}
