/*
 * Adds URL protocol extensions to the manifest from the captured registry's Classes keys. A class
 * key counts as a protocol when a value named "Url Protocol" is found on it. Otherwise its
 * protocol names come from the URLAssociations entries under the Clients key that point at that
 * class key. For each such key, the open command is split into executable and arguments, and the
 * manifest application for that executable is found or created. One protocol extension per name is
 * then appended, with an optional logo from DefaultIcon. A name registered once is skipped
 * afterwards, compared case-insensitively.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Package;
using SelraTix.Msix.Package;

namespace SelraTix.Msix.Builder
{
    internal class AddUrlProtocolOperation : IMsixBuildOperation
    {
        private const string HKCUClasses = @"HKEY_CURRENT_USER\SOFTWARE\Classes";
        private const string HKLMClasses = @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes";

        /// <summary>
        /// Current-user classes are scanned before machine classes, so the current-user entry wins
        /// when the same protocol is present in both keys.
        /// </summary>
        private static readonly ICollection<string> ClassesKeys = new List<string>
        {
            HKCUClasses,
            HKLMClasses
        };

        /// <summary>
        /// CollectUrlProtocolClients walks every node under this key to find URLAssociations
        /// subkeys.
        /// </summary>
        private const string ClientsKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Clients";
        private const string UrlProtocolValue = "Url Protocol";
        private const string CommandSubKey = @"shell\open\command";
        private const string URLAssociationsSubKey = "URLAssociations";
        private const string DefaultIconSubKey = "DefaultIcon";

        /// <summary>
        /// In this file Name and DisplayName are always the same string: the class key name, or a
        /// protocol name taken from a URLAssociations entry.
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

        public void Execute(MsixBuildContext context)
        {
            // Lets the progress message be set at most once, and only when a protocol is actually
            // about to be added.
            var messageSet = false;
            // This set is shared across both Classes keys, so a protocol found under HKCU stops
            // the same name under HKLM from being added again.
            var registeredProtocols = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Maps a class key name to the protocol names whose URLAssociations values point at
            // it.
            var urlProtocolClients = CollectUrlProtocolClients(context);
            foreach (var key in ClassesKeys)
            {
                var classesNode = context.RegistryContext.FindNode(key);
                if (classesNode?.Children == null || classesNode.Children.IsEmpty())
                {
                    continue;
                }

                foreach (var urlProtocol in classesNode.Children)
                {
                    // Keys starting with "." are file-extension associations such as ".txt", not
                    // protocols.
                    if (urlProtocol.SubKey.StartsWith("."))
                    {
                        continue;
                    }

                    var protocols = new List<UrlProtocolInfo>();
                    // With the marker value, the key name itself is the protocol, so key "myapp"
                    // yields protocol "myapp".
                    if (urlProtocol.FindRegValueByName(UrlProtocolValue).IsNotEmpty())
                    {
                        protocols.Add(new UrlProtocolInfo(urlProtocol.SubKey, urlProtocol.SubKey));
                    }
                    else
                    {
                        var clients = urlProtocolClients[urlProtocol.SubKey];
                        protocols.AddRange(clients.Select(client => new UrlProtocolInfo(client, client)));
                    }

                    // Example: "myapp" under HKCU and again under HKLM; the HKLM copy is removed
                    // here and, with nothing left, the key is skipped.
                    protocols.RemoveAll(p => registeredProtocols.Contains(p.Name));
                    if (protocols.IsEmpty())
                    {
                        continue;
                    }

                    var command = context.RegistryContext.FindNode(
                        Path.Combine(urlProtocol.Key, CommandSubKey));
                    if (command == null)
                    {
                        continue;
                    }

                    // The command line is read from the default, unnamed value of
                    // shell\open\command.
                    var commandLine = command.FindRegValueByName(null)?.Value?.ToString();
                    if (commandLine.IsEmpty())
                    {
                        continue;
                    }

                    // A null result means the command could not be resolved, and the whole class
                    // key is skipped.
                    var commandExecutableAndArgs = MsixHelpers.ExtractCommandExecutableAndArgs(context, commandLine);
                    if (commandExecutableAndArgs == null)
                    {
                        continue;
                    }

                    if (!messageSet)
                    {
                        context.ProgressCallback.SetMessage("Adding url protocols...");
                        messageSet = true;
                    }

                    var commandExecutable = commandExecutableAndArgs.Executable;
                    var commandExecutableExpanded = commandExecutableAndArgs.ExecutableExpanded;
                    var commandExecutableTransformed = commandExecutableAndArgs.ExecutableTransformed;
                    var commandArgs = commandExecutableAndArgs.Args;

                    // The manifest array is copied to a list so an application can be appended;
                    // the list is written back at the end of the iteration.
                    var applicationList = context.Manifest.Applications == null ?
                        new List<CT_ApplicationsApplication>() :
                        context.Manifest.Applications.ToList();

                    // Matching uses the transformed executable, the form stored in the manifest,
                    // and ignores case.
                    var application = applicationList.FirstOrDefault(
                        app => app.Executable.Equals(commandExecutableTransformed, StringComparison.OrdinalIgnoreCase));

                    if (application == null)
                    {
                        // A new application id comes from the executable's file name, so
                        // "bin\app.exe" gives "app" before the helper formats it.
                        var applicationId = Path.GetFileNameWithoutExtension(commandExecutableTransformed);
                        application = new CT_ApplicationsApplication
                        {
                            Id = MsixFormatHelpers.FormatApplicationId(context.Manifest, applicationId),
                            Executable = commandExecutableTransformed,
                            EntryPoint = "Windows.FullTrustApplication"
                        };
                        applicationList.Add(application);
                    }

                    if (application.VisualElementsChoice == null)
                    {
                        // Version info is read from the expanded path, which points at the real
                        // file on disk; its product name and icon feed the visual elements.
                        var fileVersionInfo = FileVersionInfo.GetVersionInfo(commandExecutableExpanded);
                        MsixVisualElementHandler.AddVisualElement(
                            context,
                            application,
                            fileVersionInfo.ProductName,
                            fileVersionInfo.ProductName,
                            null,
                            IconSource.FromPath(commandExecutableExpanded, false),
                            ST_AppListEntry.none);
                    }

                    // Creates Extensions when missing and assigns it back, so later appends have a
                    // parent.
                    var extensions = application.Extensions ?? new CT_ApplicationExtensions();
                    application.Extensions = extensions;

                    var extensionList = extensions.Items == null ?
                        new List<object>() :
                        extensions.Items.ToList();

                    // One logo is added per class key, named after its first protocol, and every
                    // protocol from that key shares it; it is null when DefaultIcon gives nothing
                    // usable.
                    var defaultLogoPath = TryAddLogo(context, urlProtocol.Key, protocols[0].Name);
                    foreach (var protocolInfo in protocols)
                    {
                        var extension = new Extension8
                        {
                            Category = ST_ApplicationExtensionCategory_Uap3.windows_protocol,
                            ItemElementName = ItemChoiceType1.Protocol,
                            Item = new CT_Protocol1
                            {
                                Name = protocolInfo.Name.ToLower(),
                                Parameters = commandArgs,
                                DisplayName = protocolInfo.DisplayName,
                                Logo = defaultLogoPath
                            }
                        };
                        extensionList.Add(extension);
                        registeredProtocols.Add(protocolInfo.Name);
                    }

                    // Both arrays are rebuilt from their lists, because the manifest holds arrays
                    // that cannot be appended in place.
                    extensions.Items = extensionList.ToArray();
                    context.Manifest.Applications = applicationList.ToArray();
                }
            }
        }

        /// <summary>
        /// Returns whatever MsixAssetHandler.AddAsset returns for the key's DefaultIcon. It returns
        /// null when the DefaultIcon key, its default value or the icon source is missing.
        /// </summary>
        private string TryAddLogo(MsixBuildContext context, string classKey, string defaultLogoName)
        {
            var defaultIcon = context.RegistryContext.FindNode(Path.Combine(classKey, DefaultIconSubKey));
            if (defaultIcon == null)
            {
                return null;
            }

            var iconPath = defaultIcon.FindRegValueByName(null)?.Value?.ToString();
            if (iconPath.IsEmpty())
            {
                return null;
            }

            var iconSource = IconSource.FromPath(iconPath, false);
            if (iconSource == null)
            {
                return null;
            }

            return MsixAssetHandler.AddAsset(context, defaultLogoName, iconSource, null);
        }

        /// <summary>
        /// Walks every node below the Clients key and reads each URLAssociations subkey, matched
        /// ignoring case. Each value name there is a protocol, and its data is the class key it
        /// uses; the pair is stored as class key to protocol. For example, a value "mailto" with
        /// data "MyMailURL" yields MyMailURL → mailto. Returns an empty map when the Clients key is
        /// absent.
        /// </summary>
        private MultiMap<string, string> CollectUrlProtocolClients(MsixBuildContext context)
        {
            var result = new MultiMap<string, string>();

            var clientsNode = context.RegistryContext.FindNode(ClientsKey);
            if (clientsNode == null)
            {
                return result;
            }

            clientsNode.WalkTreeDownWithAction(node =>
            {
                if (!URLAssociationsSubKey.Equals(node.SubKey, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                foreach (var item in node.Items)
                {
                    var key = item.Name;
                    var value = item.Value?.ToString();
                    if (key.IsEmpty() || value.IsEmpty())
                    {
                        continue;
                    }
                    result.Put(value, key);
                }
            });

            return result;
        }
    }
}
