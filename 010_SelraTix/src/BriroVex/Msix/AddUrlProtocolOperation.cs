/*
 * Registers URL protocol extensions in the MSIX manifest from the captured registry.
 * CollectUrlProtocolClients first maps each class name referenced under a Clients URLAssociations
 * key to the protocol names pointing at it. Execute then visits each class name once across both
 * Classes hives; a class gets its protocols from its own "Url Protocol" value or from that map.
 * When its open command parses, the class's executable gets an application (found or created), a
 * visual element if it lacks one, and one protocol extension per name, sharing the arguments and
 * the DefaultIcon logo.
 */
using SelraTix.Commons;
using SelraTix.Msix.Package;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace BriroVex.Msix
{
    /// <summary>
    /// Adds URL Protocol AppExtensions based on the information extracted
    /// from the registry. URL Protocols can be registered under HKLM\Software\Clients\URLAssociations
    /// or in the Classes key as the main value. Typically the easiest way to build the "Url Protocol"
    /// extension is to collect the executables with URL Protocols in one pass and then fill in the
    /// details later.
    /// </summary>
    class AddUrlProtocolOperation : IMsixBuildOperation
    {
        /// <summary>
        /// Execute passes the same string for both fields; Name is lowercased when written to the
        /// manifest.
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

        /// <summary>
        /// The user hive is listed before the machine hive, so a class present in both is taken
        /// from the user hive only.
        /// </summary>
        private const string HKCUClasses = @"HKEY_CURRENT_USER\SOFTWARE\Classes";
        private const string HKLMClasses = @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes";
        private const string ClientsKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Clients";
        private const string UrlProtocolValue = "Url Protocol";
        private const string CommandSubKey = @"shell\open\command";
        private const string URLAssociationsSubKey = "URLAssociations";
        private const string DefaultIconSubKey = "DefaultIcon";

        private static readonly ICollection<String> ClassesKeys = new List<String>
        {
            HKCUClasses, 
            HKLMClasses
        };

        public void Execute(MsixBuildContext context)
        {
            var urlProtocolClients = CollectUrlProtocolClients(context);
            // Holds class names already handled across both hives, ignoring case, so a class is
            // processed at most once.
            var processedClasses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var key in ClassesKeys)
            {
                var classesNode = context.RegistryContext.FindNode(key);
                if ((classesNode == null) || classesNode.Children.IsEmpty())
                {
                    continue;
                }

                foreach (var node in classesNode.Children)
                {
                    // Classes keys starting with "." are file-extension associations, not protocol
                    // classes.
                    if (!node.SubKey.StartsWith(".") && processedClasses.Add(node.SubKey))
                    {
                        var urlProtocols = new List<UrlProtocolInfo>();
                        // A non-empty "Url Protocol" value makes the class itself a protocol named
                        // after its key; the client associations are consulted only otherwise.
                        if (node.FindRegValueByName(UrlProtocolValue).IsNotEmpty())
                        {
                            urlProtocols.Add(new UrlProtocolInfo(node.SubKey, node.SubKey));
                        }
                        else
                        {
                            // Several clients may point different protocol names at the same
                            // class, so one class can yield several protocols.
                            urlProtocols.AddRange(urlProtocolClients[node.SubKey].Select(client => new UrlProtocolInfo(client, client)));
                        }


                        if (!urlProtocols.IsEmpty())
                        {
                            // A class with no default command value, or one MsixHelpers cannot
                            // split into executable and arguments, is skipped entirely.
                            var commandNode = context.RegistryContext.FindNode(Path.Combine(node.Key, CommandSubKey));
                            var command = commandNode?.FindRegValueByName(null)?.Value?.ToString();
                            if (!command.IsEmpty())
                            {
                                var cmdExeArgs = MsixHelpers.ExtractCommandExecutableAndArgs(context, command);
                                if (cmdExeArgs != null)
                                {
                                    var commandExecutable = cmdExeArgs.Executable;
                                    var commandExecutableExpanded = cmdExeArgs.ExecutableExpanded;
                                    var commandExecutableTransformed = cmdExeArgs.ExecutableTransformed;
                                    var cmdArgs = cmdExeArgs.Args;

                                    var applicationList = context.Manifest.Applications != null ? context.Manifest.Applications.ToList() : new List<CT_ApplicationsApplication>();
                                    // Matching ignores case, so a path differing only in case
                                    // reuses the existing application.
                                    var application = applicationList.FirstOrDefault(app => app.Executable.Equals(commandExecutableTransformed, StringComparison.OrdinalIgnoreCase));
                                    if (application == null)
                                    {
                                        var appId = Path.GetFileNameWithoutExtension(commandExecutableTransformed);
                                        application = new CT_ApplicationsApplication();
                                        application.Id = MsixUtils.FormatApplicationId(appId);
                                        // Tries the formatted name, then appends 2, 3, ... until
                                        // no application shares the ID ignoring case.
                                        for (var idSuffix = 2; applicationList.Any(app => string.Equals(app.Id, application.Id, StringComparison.OrdinalIgnoreCase)); idSuffix++)
                                            application.Id = MsixUtils.FormatApplicationId(appId) + idSuffix;
                                        application.Executable = commandExecutableTransformed;
                                        application.EntryPoint = "Windows.FullTrustApplication";

                                        applicationList.Add(application);
                                    }

                                    // Applications that already have visual elements keep them;
                                    // otherwise the executable's product name is used for both
                                    // display names, its icon at index 0 as the image, and the
                                    // entry is hidden from the app list.
                                    if (application.VisualElementsChoice == null)
                                    {
                                        var versionInfo = FileVersionInfo.GetVersionInfo(commandExecutableExpanded);
                                        MsixVisualElementHandler.AddVisualElement(context, application, versionInfo.ProductName, versionInfo.ProductName, null, commandExecutableExpanded, 0, ST_AppListEntry.none);
                                    }

                                    // New protocol extensions are appended after any extensions
                                    // the application already has.
                                    var extensions = application.Extensions ?? new CT_ApplicationExtensions();
                                    application.Extensions = extensions;
                                    var extList = (extensions.Items != null) ? extensions.Items.ToList() : new List<object>();

                                    // The logo is resolved once per class and shared by all its
                                    // protocols; the first protocol's name is the asset's default
                                    // name.
                                    var logo = TryAddLogo(context, node.Key, urlProtocols[0].Name);
                                    var category = ST_ApplicationExtensionCategory_Uap3.windowsprotocol;
                                    var itemElement = ItemChoiceType1.uap3UrlProtocol;
                                    foreach (var urlProtocol in urlProtocols)
                                    {
                                        var ext = new Extension8()
                                        {
                                            Category = category,
                                            ItemElementName = itemElement,
                                            Item = new CT_Protocol1
                                            {
                                                Name = urlProtocol.Name.ToLower(),
                                                Parameters = cmdArgs,
                                                DisplayName = urlProtocol.DisplayName,
                                                Logo = logo
                                            }
                                        };
                                        extList.Add(ext);
                                    }
                                    extensions.Items = extList.ToArray();

                                    // Written back because applicationList is a new list; edits to
                                    // an existing application object are made on that object, so
                                    // they are kept too.
                                    context.Manifest.Applications = applicationList.ToArray();
                                }
                            }
                        }


                    }
                }
            }
        }

        private string TryAddLogo(MsixBuildContext context, string classKey, string defaultLogoName)
        {
            // When DefaultIcon has no default value or ReadIconTarget returns null for it, the
            // protocols get no logo.
            var iconNode = context.RegistryContext.FindNode(Path.Combine(classKey, DefaultIconSubKey));
            var iconLine = iconNode?.FindRegValueByName(null)?.Value?.ToString();
            var icon = MsixUtils.ReadIconTarget(iconLine);

            if (icon != null)
            {
                return MsixAssetHandler.AddAsset(context, icon.Path, icon.Location, defaultLogoName);
            }

            return null;
        }

        private MultiMap<string, string> CollectUrlProtocolClients(MsixBuildContext context)
        {
            var result = new MultiMap<string, string>();
            var clientsNode = context.RegistryContext.FindNode(ClientsKey);
            if (clientsNode == null)
            {
                return result;
            }

            // Visits keys at any depth under Clients and acts on each one named URLAssociations,
            // ignoring case.
            clientsNode.WalkTreeDownWithAction((node) =>
            {
                if (URLAssociationsSubKey.Equals(node.SubKey, StringComparison.OrdinalIgnoreCase))
                {
                    foreach (var item in node.Items)
                    {
                        var name = item.Name;
                        var value = item.Value?.ToString();
                        if (!name.IsEmpty() && !value.IsEmpty())
                        {
                            // Keyed by the data because it names a Classes key: a value "myproto"
                            // with data "MyAppURL" maps MyAppURL to "myproto", which Execute uses
                            // when MyAppURL has no Url Protocol value of its own. Entries with an
                            // empty name or data are ignored.
                            result.Put(value, name);
                        }
                    }
                }
            });

            return result;
        }
    }
}
