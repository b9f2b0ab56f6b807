/*
 * Translates COM registrations captured in the package's registry tree into MSIX manifest
 * extensions. Execute first turns TypeLib keys into type-library entries and records each added
 * id/version pair. It then walks Interface keys, linking each interface to a recorded type library
 * and/or to a proxy-stub DLL collected from CLSID\InProcServer32. Finally it attaches
 * CLSID\LocalServer32 executables as exe-server classes to a matching application. Order matters:
 * interface handling relies on the type-library set and the in-proc server map built before it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Msix.Package;
using SelraTix.Package;
using Microsoft.Msix.Utils;

namespace SelraTix.Msix.Builder
{
    internal class AddComInterfacesOperation : IMsixBuildOperation
    {
        /// <summary>
        /// Key for the set of type libraries already written, so interface entries can only point
        /// at a library and version that exists in the manifest.
        /// </summary>
        private class TypeLibInfo
        {
            public TypeLibInfo(string id, string versionNumber)
            {
                Id = id;
                VersionNumber = versionNumber;
            }

            public string Id { get; }
            public string VersionNumber { get; }

            /// <summary>
            /// Equal only when both Id and VersionNumber match by ordinal, case-sensitive string
            /// comparison, so "1.0" and "1.00" are different keys.
            /// </summary>
            public override bool Equals(object obj)
            {
                var typeLibInfo = obj as TypeLibInfo;
                return typeLibInfo != null && Id == typeLibInfo.Id && VersionNumber == typeLibInfo.VersionNumber;
            }

            /// <summary>
            /// Combines the hashes of both strings in the same fields Equals compares, so equal
            /// instances land in the same HashSet bucket.
            /// </summary>
            public override int GetHashCode()
            {
                return
                    (unchecked(-366149162 * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Id)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(VersionNumber);
            }
        }

        /// <summary>
        /// One CLSID with an InProcServer32 path, looked up by proxy-stub CLSID when an interface
        /// names a proxy DLL.
        /// </summary>
        private class InProcServer32
        {
            public InProcServer32(string id, string displayName, string path)
            {
                // Debug.Assert only runs in debug builds, so release builds accept empty values
                // here.
                Debug.Assert(id.IsNotEmpty());
                Debug.Assert(path.IsNotEmpty());

                Id = id;
                DisplayName = displayName;
                Path = path;
            }

            public string Id { get; }
            public string DisplayName { get; }
            public string Path { get; }
            public string ThreadingModel { get; }
        }

        /// <summary>
        /// One CLSID whose LocalServer32 key names an executable; the collector only builds it when
        /// a ServerExecutable value is also present.
        /// </summary>
        private class LocalServer32
        {
            public LocalServer32(string id, string path)
            {
                Debug.Assert(id.IsNotEmpty());
                Debug.Assert(path.IsNotEmpty());

                Id = id;
                Path = path;
            }

            public string Id { get; }
            public string Path { get; }
        }

        private const string HkcuTypeLibKey = "HKEY_CURRENT_USER\\SOFTWARE\\Classes\\TypeLib";
        private const string HklmTypeLibKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Classes\\TypeLib";
        /// <summary>
        /// Order matters because Execute keeps the last node per subkey: a type library present
        /// under both roots is taken from HKLM.
        /// </summary>
        private static readonly ICollection<string> TypeLibKeys = new List<string>
        {
            HkcuTypeLibKey,
            HklmTypeLibKey
        };

        private const string HkcuClsidKey = "HKEY_CURRENT_USER\\SOFTWARE\\Classes\\CLSID";
        private const string HkcuWow64ClsidKey = "HKEY_CURRENT_USER\\SOFTWARE\\Wow6432Node\\Classes\\CLSID";
        private const string HklmClsidKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Classes\\CLSID";
        private const string HklmWow64ClsidKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Classes\\CLSID";
        /// <summary>
        /// Later roots win when the collectors keep the last entry per CLSID, so a CLSID in all
        /// four roots resolves to the native HKLM key.
        /// </summary>
        private static readonly ICollection<string> ClsidKeys = new List<string>
        {
            HkcuWow64ClsidKey,
            HkcuClsidKey,
            HklmWow64ClsidKey,
            HklmClsidKey
        };

        private const string HkcuInterfaceKey = "HKEY_CURRENT_USER\\SOFTWARE\\Classes\\Interface";
        private const string HkcuWow64InterfaceKey = "HKEY_CURRENT_USER\\SOFTWARE\\Wow6432Node\\Classes\\Interface";
        private const string HklmInterfaceKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Classes\\Interface";
        private const string HklmWow64InterfaceKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Classes\\Interface";
        /// <summary>
        /// Same precedence as ClsidKeys: the native HKLM Interface key overrides the other three
        /// for a duplicated interface id.
        /// </summary>
        private static readonly ICollection<string> InterfaceKeys = new List<string>
        {
            HkcuWow64InterfaceKey,
            HkcuInterfaceKey,
            HklmWow64InterfaceKey,
            HklmInterfaceKey
        };

        private const string Win32SubKey = "win32";
        private const string Win64SubKey = "win64";
        private const string FlagsSubKey = "FLAGS";
        private const string HelpDirSubKey = "HELPDIR";
        private const string TypeLibSubKey = "TypeLib";
        private const string ProxyStubClsid32SubKey = "ProxyStubClsid32";
        private const string InProcServer32SubKey = "InProcServer32";
        private const string LocalServer32SubKey = "LocalServer32";

        // Value of TypeLib registry keys
        private const string VersionValue = "Version";

        // Value of LocalServer32 registry keys
        private const string ServerExecutableValue = "ServerExecutable";

        /// <summary>
        /// The shared progress flag means the message is set once, on the first item of any of the
        /// three passes, and never if nothing is found.
        /// </summary>
        public void Execute(MsixBuildContext context)
        {
            // Filled by HandleTypeLibs and read by HandleTypeLibInterface, so the TypeLib pass
            // must run before the Interface pass.
            var addedTypeLibs = new HashSet<TypeLibInfo>();
            var addedInProcServers = new HashSet<string>();
            var inProcServers = CollectInProcServer32(context);
            var processingMessageShown = false;
            // Children of both roots are merged and grouped by subkey with the default,
            // case-sensitive comparer; Last() keeps the HKLM node when a GUID is present under
            // both.
            TypeLibKeys
                .Select(typeLibKey => context.RegistryContext.FindNode(typeLibKey))
                .Where(node => node != null && node.Children.IsNotEmpty())
                .SelectMany(node => node.Children)
                .GroupBy(node => node.SubKey)
                .Select(nodeLookup => nodeLookup.Last())
                .ForEach(eachTypeLib =>
                {
                    if (!processingMessageShown)
                    {
                        context.ProgressCallback.SetMessage("Adding COM interfaces...");
                        processingMessageShown = true;
                    }

                    HandleTypeLibs(context, eachTypeLib, addedTypeLibs);
                });

            // Each interface id is handled once, taken from the last root in InterfaceKeys that
            // has it; an interface with both subkeys gets two separate Interface entries, one per
            // handler.
            InterfaceKeys
                .Select(interfaceKey => context.RegistryContext.FindNode(interfaceKey))
                .Where(node => node != null && node.Children.IsNotEmpty())
                .SelectMany(node => node.Children)
                .GroupBy(node => node.SubKey)
                .Select(nodeLookup => nodeLookup.Last())
                .ForEach(interfaceChild =>
                {
                    if (!processingMessageShown)
                    {
                        context.ProgressCallback.SetMessage("Adding COM interfaces...");
                        processingMessageShown = true;
                    }

                    HandleTypeLibInterface(context, interfaceChild, addedTypeLibs);
                    HandleProxyStubClsidInterface(context, interfaceChild, inProcServers, addedInProcServers);
                });

            // ForEach runs over the dictionary's key/value pairs, hence .Value; CLSIDs are already
            // unique, ignoring case.
            CollectLocalServer32(context).ForEach(localServer =>
            {
                if (!processingMessageShown)
                {
                    context.ProgressCallback.SetMessage("Adding COM interfaces...");
                    processingMessageShown = true;
                }

                HandleLocalServer32(context, localServer.Value);
            });
        }

        /// <summary>
        /// Merges one TypeLib\{GUID} node into the first COM-interface extension, creating the
        /// extension, library and version entries as needed. The manifest is only written back if
        /// at least one win32/win64 path was recorded.
        /// </summary>
        private void HandleTypeLibs(MsixBuildContext context, MsixRegistryTreeNode typeLibNode, ICollection<TypeLibInfo> addedTypeLibs)
        {
            // HKCR\TypeLib\{CLSID}\{version}\{locale}\[win32|win64], default string value = path to type lib
            var winNodes = SearchTypeLibWinXPath(typeLibNode);
            // A library with no win32/win64 leaf at the expected depth adds nothing and records no
            // version.
            if (winNodes.IsEmpty())
            {
                return;
            }

            // Find or create appropriate extension
            var extensions = context.Manifest.Extensions.IsNotEmpty()
                ? context.Manifest.Extensions.ToList()
                : new List<object>();

            // Reuses the first extension that is empty or already holds a ComInterface, so all
            // type libraries and interfaces share one element.
            var extension = extensions
                .Where(ext => ext is Extension)
                .Select(ext => ext as Extension)
                .Where(ext => ext.Item == null || ext.Item is CT_ComInterface)
                .FirstOrDefault();
            if (extension == null)
            {
                extension = new Extension();
                extensions.Add(extension);
            }

            extension.Category = ST_ExtensionCategory_Com.interfaceMarshaling;
            // For a reused extension, Category and Item are set on that existing object, which is
            // already in the manifest, even when nothing else is added.
            var comInterface = (extension.Item ?? new CT_ComInterface()) as CT_ComInterface;
            extension.Item = comInterface;
            var typeLibs = comInterface.TypeLib.IsNotEmpty() ? comInterface.TypeLib.ToList() : new List<CT_TypeLib>();

            // Find existing if any
            var typeLib = typeLibs.Where(tl => typeLibNode.SubKey.Equals(tl.Id, StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault();

            // Create typeLib if not found
            if (typeLib == null)
            {
                // New ids are stored in the formatted CLSID form; the pair recorded for interface
                // lookup uses this same formatted id.
                typeLib = new CT_TypeLib();
                typeLib.Id = MsixFormatHelpers.FormatClsid(typeLibNode.SubKey);
                typeLibs.Add(typeLib);
            }

            var added = false;
            foreach (var winNode in winNodes)
            {
                // Needs both the locale and version ancestors; SearchTypeLibWinXPath already
                // guarantees this, so the check only guards the lookups below.
                if (winNode.Parent == null || winNode.Parent.Parent == null)
                {
                    continue;
                }

                // TypeLib file path
                var typeLibPath = winNode.FindRegValueByName(null)?.Value?.ToString();
                // A win node with no default value (the library file) is skipped and does not
                // count as added.
                if (typeLibPath.IsEmpty())
                {
                    continue;
                }

                // Reuse the version of the locale if it already exists
                var versionNumberValue = winNode.Parent?.Parent?.SubKey;
                var localeIdValue = winNode.Parent?.SubKey;
                // FLAGS and HELPDIR sit under the version key, so win32 and win64 nodes of the
                // same version read the same values.
                var flagsValue = context.RegistryContext.FindNode(winNode.Parent.Parent, FlagsSubKey)?.FindRegValueByName(null)?.Value?.ToString();
                var helpDirValue = context.RegistryContext.FindNode(winNode.Parent.Parent, HelpDirSubKey)?.FindRegValueByName(null)?.Value?.ToString();
                var versions = typeLib.Version.IsNotEmpty() ? typeLib.Version.ToList() : new List<CT_TypeLibVersion>();
                // A version entry is shared per version number and locale, so win32 and win64
                // paths of one locale end up in one entry.
                var version = versions
                    .Where(v => v.VersionNumber.IsNotEmpty() && v.VersionNumber.Equals(versionNumberValue, StringComparison.OrdinalIgnoreCase))
                    .Where(v => string.Equals(v.LocaleId, localeIdValue, StringComparison.OrdinalIgnoreCase))
                    .FirstOrDefault();
                if (version == null)
                {
                    // Only a newly created version gets flags and help directory; an existing one
                    // keeps its values. An empty converted help path becomes null so the attribute
                    // is left out.
                    var transformedHelpDirPath = context.PathConverter.ConvertPathToMsixPath(helpDirValue);
                    version = new CT_TypeLibVersion
                    {
                        VersionNumber = versionNumberValue,
                        LocaleId = localeIdValue,
                        LibraryFlag = flagsValue,
                        HelpDirectory = MsixFormatHelpers.FormatToNullWhenEmpty(transformedHelpDirPath)
                    };
                    versions.Add(version);
                }

                // Environment variables such as %SystemRoot% are expanded before the path is
                // mapped into the package.
                var transformedTypeLibPath = context.PathConverter.ConvertPathToMsixPath(Environment.ExpandEnvironmentVariables(typeLibPath));
                var versionPath = new CT_TypeLibPath
                {
                    Path = transformedTypeLibPath
                };

                // A later node of the same architecture overwrites the earlier path; any other
                // subkey name leaves both paths unchanged.
                if (Win32SubKey.Equals(winNode.SubKey, StringComparison.OrdinalIgnoreCase))
                {
                    version.Win32Path = versionPath;
                }
                else if (Win64SubKey.Equals(winNode.SubKey, StringComparison.OrdinalIgnoreCase))
                {
                    version.Win64Path = versionPath;
                }

                // Written back on every pass because versions is a copy of the array, not the
                // array itself.
                typeLib.Version = versions.ToArray();

                added = true;
            }

            if (added)
            {
                // Save changes
                comInterface.TypeLib = typeLibs.ToArray();
                context.Manifest.Extensions = extensions.ToArray();

                // Add type library version pairs to added
                typeLibs.ForEach(tl => tl.Version?.ForEach(ver => addedTypeLibs.Add(new TypeLibInfo(tl.Id, ver.VersionNumber))));
            }
        }

        /// <summary>
        /// Collects win32/win64 nodes exactly three levels below the library
        /// (GUID\version\locale\winXX). The parent comparison is by reference, so deeper or
        /// shallower matches are ignored.
        /// </summary>
        private IEnumerable<MsixRegistryTreeNode> SearchTypeLibWinXPath(MsixRegistryTreeNode typeLibNode)
        {
            var result = new List<MsixRegistryTreeNode>();

            typeLibNode.WalkTreeDownWithAction(node =>
            {
                if (Win32SubKey.Equals(node.SubKey, StringComparison.OrdinalIgnoreCase) ||
                    Win64SubKey.Equals(node.SubKey, StringComparison.OrdinalIgnoreCase))
                {
                    if (node.Parent != null && node.Parent.Parent != null && node.Parent.Parent.Parent == typeLibNode)
                    {
                        result.Add(node);
                    }
                }
            });

            return result;
        }

        /// <summary>
        /// Adds an interface that uses the universal marshaler, but only if its TypeLib subkey
        /// names a library and version that HandleTypeLibs already added.
        /// </summary>
        private void HandleTypeLibInterface(MsixBuildContext context, MsixRegistryTreeNode interfaceNode, ICollection<TypeLibInfo> addedTypeLibs)
        {
            // HKCR\Interface\{CLSID}\TypeLib, default string value = type library guid
            // Then, HKCR\TypeLib\{same CLSID}\{version}
            var typeLibChild = context.RegistryContext.FindNode(interfaceNode, TypeLibSubKey);
            if (typeLibChild == null)
            {
                return;
            }

            var id = typeLibChild.FindRegValueByName(null)?.Value?.ToString();  // Default
            var versionValue = typeLibChild.FindRegValueByName(VersionValue)?.Value?.ToString();  // Version

            // The id is formatted before the lookup so it matches the formatted ids stored in
            // addedTypeLibs; the Version value must match the version key name exactly, case
            // included.
            var typeLib = new TypeLibInfo(MsixFormatHelpers.FormatClsid(id), versionValue);

            // A missing id, a missing version or an unknown pair skips the interface with no
            // manifest change.
            if (id.IsEmpty() || versionValue.IsEmpty() || !addedTypeLibs.Contains(typeLib))
            {
                return;
            }

            // Find or create appropriate extension
            var extensions = context.Manifest.Extensions.IsNotEmpty()
                ? context.Manifest.Extensions.ToList()
                : new List<object>();

            var extension = extensions
                .Where(ext => ext is Extension)
                .Select(ext => ext as Extension)
                .Where(ext => ext.Item == null || ext.Item is CT_ComInterface)
                .FirstOrDefault();
            if (extension == null)
            {
                extension = new Extension();
                extensions.Add(extension);
            }

            extension.Category = ST_ExtensionCategory_Com.interfaceMarshaling;
            var comInterface = (extension.Item ?? new CT_ComInterface()) as CT_ComInterface;

            // Marks the interface for the universal marshaler; the Specified flag is needed so the
            // boolean is actually serialized.
            var interfaceEntry = new CT_Interface1
            {
                Id = MsixFormatHelpers.FormatClsid(interfaceNode.SubKey),
                UseUniversalMarshaler = true,
                UseUniversalMarshalerSpecified = true,
                TypeLib = new CT_TypeLibRef
                {
                    Id = MsixFormatHelpers.FormatClsid(id),
                    VersionNumber = versionValue
                }
            };

            // Each call appends a new entry; existing entries with the same interface id are not
            // checked.
            var interfaces = comInterface.Interface.IsNotEmpty() ? comInterface.Interface.ToList() : new List<CT_Interface1>();
            interfaces.Add(interfaceEntry);
            comInterface.Interface = interfaces.ToArray();

            extension.Item = comInterface;
        }

        /// <summary>
        /// Links an interface to its proxy-stub DLL through the ProxyStubClsid32 default value and
        /// adds a ProxyStub entry for that DLL once per server CLSID.
        /// </summary>
        private void HandleProxyStubClsidInterface(MsixBuildContext context, MsixRegistryTreeNode interfaceNode, IDictionary<string, InProcServer32> inProcServers, ICollection<string> addedInProcServers)
        {
            // HKCR\{CLSID}\ProxyStubClsid32, default string value = proxy dll {GUID}
            // HKCR\{same CLSID}\InprocServer32, DLL
            var proxyStubClsid32Node = context.RegistryContext.FindNode(interfaceNode, ProxyStubClsid32SubKey);
            if (proxyStubClsid32Node == null)
            {
                return;
            }

            var inProcServer32Id = proxyStubClsid32Node.FindRegValueByName(null)?.Value?.ToString(); // Default
            // The map uses a case-insensitive comparer, so the CLSID casing in ProxyStubClsid32
            // need not match the CLSID key.
            if (inProcServer32Id.IsEmpty() || !inProcServers.TryGetValue(inProcServer32Id, out var inProcServer32))
            {
                return;
            }

            // The expanded absolute path must be a requested file, and its mapped package path
            // must actually be in the package; otherwise no interface or proxy stub is written.
            var inProcServer32AbsPath = Environment.ExpandEnvironmentVariables(inProcServer32.Path);
            if (!context.FilesInRequest.TryGetValue(inProcServer32AbsPath, out var inProcServer32PathTransformed) ||
                !context.FilesInPackage.Contains(inProcServer32PathTransformed))
            {
                return;
            }

            // Find or create appropriate extension
            var extensions = context.Manifest.Extensions.IsNotEmpty()
                ? context.Manifest.Extensions.ToList()
                : new List<object>();

            var extension = extensions
                .Where(ext => ext is Extension)
                .Select(ext => ext as Extension)
                .Where(ext => ext.Item == null || ext.Item is CT_ComInterface)
                .FirstOrDefault();
            if (extension == null)
            {
                extension = new Extension();
                extensions.Add(extension);
            }

            extension.Category = ST_ExtensionCategory_Com.interfaceMarshaling;
            var comInterface = (extension.Item ?? new CT_ComInterface()) as CT_ComInterface;
            extension.Item = comInterface;
            // Unlike the type-library path, the extension list is written back before anything is
            // added, so a newly created extension is kept even if the DLL was already registered.
            context.Manifest.Extensions = extensions.ToArray();

            var interfaces = comInterface.Interface.IsNotEmpty() ? comInterface.Interface.ToList() : new List<CT_Interface1>();
            // The same formatted CLSID serves as the interface's ProxyStubClsid and as the
            // ProxyStub id, which ties the two entries together.
            var proxyStubClsid = MsixFormatHelpers.FormatClsid(inProcServer32Id);
            var interfaceEntry = new CT_Interface1
            {
                Id = MsixFormatHelpers.FormatClsid(interfaceNode.SubKey),
                ProxyStubClsid = proxyStubClsid
            };
            interfaces.Add(interfaceEntry);
            comInterface.Interface = interfaces.ToArray();

            // Several interfaces often share one proxy DLL; the set keyed by server id keeps it to
            // one ProxyStub entry, while every interface still gets its own Interface entry.
            if (!addedInProcServers.Contains(inProcServer32.Id))
            {
                var proxyStubs = comInterface.ProxyStub.IsNotEmpty() ? comInterface.ProxyStub.ToList() : new List<CT_ProxyStub1>();
                proxyStubs.Add(new CT_ProxyStub1()
                {
                    Id = proxyStubClsid,
                    Path = inProcServer32PathTransformed,
                    DisplayName = inProcServer32.DisplayName
                });
                comInterface.ProxyStub = proxyStubs.ToArray();

                addedInProcServers.Add(inProcServer32.Id);
            }
        }

        /// <summary>
        /// Registers an out-of-process server under the application whose executable directory most
        /// closely contains the server, as an exe-server class of that application.
        /// </summary>
        private void HandleLocalServer32(MsixBuildContext context, LocalServer32 localServer)
        {
            // HKCR\CLSID\{CLSID}\LocalServer32, default string value = exe path, string value ServerExecutable = file name
            var localServerAbsPath = Environment.ExpandEnvironmentVariables(localServer.Path);
            // Same gate as for proxy DLLs: the expanded path must map to a package path that is
            // really packaged.
            if (!context.FilesInRequest.TryGetValue(localServerAbsPath, out var localServerPathTransformed) ||
                !context.FilesInPackage.Contains(localServerPathTransformed))
            {
                return;
            }

            var localServerDir = Path.GetDirectoryName(localServerPathTransformed);
            // Picks the app with the longest executable directory that prefixes the server's
            // directory, using a plain case-insensitive string prefix test. Example: for server
            // dir "VFS\A\bin", apps in "VFS\A" and "VFS\A\bin" both match and the latter is
            // chosen. Only apps with CT_VisualElements whose AppListEntry is not specified
            // qualify.
            var currentApp = (context.Manifest.Applications ?? Enumerable.Empty<CT_ApplicationsApplication>())
                .Where(app => app.Executable.IsNotEmpty())
                .Where(app => localServerDir.StartsWith(Path.GetDirectoryName(app.Executable), StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(app => Path.GetDirectoryName(app.Executable).Length)
                .Where(app => app.VisualElementsChoice is CT_VisualElements visualElements && !visualElements.AppListEntrySpecified)
                .FirstOrDefault();
            // With no qualifying application the server is left out of the manifest.
            if (currentApp == null)
            {
                return;
            }

            if (currentApp.Extensions == null)
            {
                currentApp.Extensions = new CT_ApplicationExtensions();
            }

            var extensions = currentApp.Extensions.Items.IsNotEmpty() ? currentApp.Extensions.Items.ToList() : new List<object>();

            // Reuses an extension whose ComServer already lists this executable, or an empty one;
            // a ComServer extension for other executables is not reused.
            var extension = extensions
                .OfType<Extension>()
                .Where(ext => ext.Item is CT_ComServer comServerItem
                    ? (comServerItem.ExeServer ?? Enumerable.Empty<CT_ExeServer>()).Any(exe => exe.Executable.Equals(localServerPathTransformed, StringComparison.OrdinalIgnoreCase))
                    : ext.Item == null)
                .FirstOrDefault();
            // A new extension is written back at once; reused ones are already in the app's array
            // and are changed in place.
            if (extension == null)
            {
                extension = new Extension()
                {
                    Category = ST_ExtensionCategory_Com.exeServer
                };
                extensions.Add(extension);
                currentApp.Extensions.Items = extensions.ToArray();
            }

            var comServer = extension.Item as CT_ComServer;
            if (comServer == null)
            {
                comServer = new CT_ComServer();
                extension.Item = comServer;
            }

            // One ExeServer per packaged executable path, compared ignoring case, so several
            // CLSIDs served by one exe share it.
            var exeServers = comServer.ExeServer.IsNotEmpty() ? comServer.ExeServer.ToList() : new List<CT_ExeServer>();
            var exeServer = exeServers
                .Where(exe => exe.Executable.Equals(localServerPathTransformed, StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault();
            if (exeServer == null)
            {
                exeServer = new CT_ExeServer();
                exeServer.Executable = localServerPathTransformed;
                exeServers.Add(exeServer);
                comServer.ExeServer = exeServers.ToArray();
            }

            // Classes are appended without a duplicate check; CollectLocalServer32 yields each
            // CLSID once, so one Execute call adds each CLSID once.
            var exeServerClasses = exeServer.Class.IsNotEmpty() ? exeServer.Class.ToList() : new List<CT_ExeServerClass>();
            var exeServerClass = new CT_ExeServerClass();
            exeServerClass.Id = MsixFormatHelpers.FormatClsid(localServer.Id);
            exeServerClasses.Add(exeServerClass);
            exeServer.Class = exeServerClasses.ToArray();
        }

        /// <summary>
        /// Maps CLSID to its in-proc server, taking the display name from the CLSID key's default
        /// value and the DLL path from InProcServer32's default value.
        /// </summary>
        private IDictionary<string, InProcServer32> CollectInProcServer32(MsixBuildContext context)
        {
            return ClsidKeys
                .Select(clsidKey => context.RegistryContext.FindNode(clsidKey))
                .Where(node => node != null && node.Children.IsNotEmpty())
                .SelectMany(node => node.Children)
                .Select(node => {

                    var inProcServer32Id = node.FindRegValueByName(null)?.Value?.ToString();
                    var inprocServer32Node = context.RegistryContext.FindNode(node, InProcServer32SubKey);
                    var rawPath = inprocServer32Node?.FindRegValueByName(null)?.Value?.ToString();
                    // CLSIDs without an InProcServer32 path are dropped; surrounding quotes are
                    // trimmed, so "\"C:\x.dll\"" becomes C:\x.dll.
                    if (rawPath.IsNotEmpty())
                    {
                        return new InProcServer32(
                            node.SubKey,
                            inProcServer32Id,
                            rawPath.Trim('"'));
                    }
                    return null;
                })
                .Where(inProcServer32 => inProcServer32 != null)
                .GroupBy(inProcServer32 => inProcServer32.Id, StringComparer.OrdinalIgnoreCase)
                .Select(inProcServer32Lookup => inProcServer32Lookup.Last())
                .ToDictionary(inProcServer32 => inProcServer32.Id, inProcServer32 => inProcServer32, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Maps CLSID to its local server executable path; it is built in the same way and with the
        /// same precedence as CollectInProcServer32.
        /// </summary>
        private IDictionary<string, LocalServer32> CollectLocalServer32(MsixBuildContext context)
        {
            return ClsidKeys
                .Select(clsidKey => context.RegistryContext.FindNode(clsidKey))
                .Where(node => node != null && node.Children.IsNotEmpty())
                .SelectMany(node => node.Children)
                .Select(node =>
                {
                    var localServer32Node = context.RegistryContext.FindNode(node, LocalServer32SubKey);
                    if (localServer32Node != null)
                    {
                        var rawPath = localServer32Node.FindRegValueByName(null)?.Value?.ToString();
                        var serverExecutable = localServer32Node.FindRegValueByName(ServerExecutableValue)?.Value?.ToString();
                        // ServerExecutable only acts as a filter: CLSIDs lacking it are skipped,
                        // and its value is not kept.
                        if (rawPath.IsNotEmpty() && serverExecutable.IsNotEmpty())
                        {
                            return new LocalServer32(
                                        node.SubKey,
                                        rawPath.Trim('"'));
                        }
                    }
                    return null;
                })
                .Where(localServer => localServer != null)
                .GroupBy(localServer => localServer.Id, StringComparer.OrdinalIgnoreCase)
                .Select(localServerLookup => localServerLookup.Last())
                .ToDictionary(localServer => localServer.Id, localServer => localServer, StringComparer.OrdinalIgnoreCase);
        }
    }
}
