/*
 * Reads the captured registry tree in the build context for COM type libraries, interfaces and
 * class registrations, and adds matching COM entries to the MSIX manifest. Execute first maps the
 * in-process servers registered under the CLSID keys, then runs three passes in a fixed order:
 * type libraries, then interfaces, then local (out-of-process) servers. The interface pass depends
 * on the type-library id and version pairs that the first pass records in a shared set. Type
 * libraries, interfaces and proxy stubs all go into one package-level COM interface extension,
 * while local servers go into a COM server extension on a chosen application. Registry paths are
 * expanded with the build machine's environment variables and converted to package paths; proxy
 * stubs and local servers are skipped unless their file is in the package.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Msix.Package;

namespace SelraTix.Msix.Builder
{
	internal class AddComInterfacesOperation : IMsixBuildOperation
	{
		/// <summary>
		/// Registry roots for type libraries; each child of these keys is expected to be named by a
		/// type-library id.
		/// </summary>
		private const string HkcuTypeLibKey = @"HKEY_CURRENT_USER\SOFTWARE\Classes\TypeLib";
		private const string HklmTypeLibKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\TypeLib";
		private const string HkcuClsidKey = @"HKEY_CURRENT_USER\SOFTWARE\Classes\CLSID";
		private const string HkcuWow64ClsidKey = @"HKEY_CURRENT_USER\SOFTWARE\Wow6432Node\Classes\CLSID";
		private const string HklmClsidKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\CLSID";
		private const string HklmWow64ClsidKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Classes\CLSID";
		private const string HkcuInterfaceKey = @"HKEY_CURRENT_USER\SOFTWARE\Classes\Interface";
		private const string HkcuWow64InterfaceKey = @"HKEY_CURRENT_USER\SOFTWARE\Wow6432Node\Classes\Interface";
		private const string HklmInterfaceKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Interface";
		private const string HklmWow64InterfaceKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Classes\Interface";

		private const string Win32SubKey = "win32";
		private const string Win64SubKey = "win64";
		private const string FlagsSubKey = "FLAGS";
		private const string HelpDirSubKey = "HELPDIR";
		private const string TypeLibSubKey = "TypeLib";
		private const string ProxyStubClsid32SubKey = "ProxyStubClsid32";
		private const string InProcServer32SubKey = "InProcServer32";
		private const string LocalServer32SubKey = "LocalServer32";

		private const string VersionValue = "Version";
		private const string ServerExecutableValue = "ServerExecutable";

		/// <summary>
		/// Order matters: Execute groups children from all roots by subkey (case-sensitive) and
		/// keeps the last, so an HKLM entry overrides an HKCU entry with the same id.
		/// </summary>
		private static readonly ICollection<string> TypeLibKeys = new List<string>
		{
			HkcuTypeLibKey,
			HklmTypeLibKey
		};

		/// <summary>
		/// With this order an interface id present under several roots resolves to the native HKLM
		/// entry first, then HKLM Wow64, then HKCU, then HKCU Wow64.
		/// </summary>
		private static readonly ICollection<string> InterfaceKeys = new List<string>
		{
			HkcuWow64InterfaceKey,
			HkcuInterfaceKey,
			HklmWow64InterfaceKey,
			HklmInterfaceKey
		};

		/// <summary>
		/// Same precedence for CLSIDs, but the collect methods group case-insensitively.
		/// </summary>
		private static readonly ICollection<string> ClsidKeys = new List<string>
		{
			HkcuWow64ClsidKey,
			HkcuClsidKey,
			HklmWow64ClsidKey,
			HklmClsidKey
		};

		public void Execute(MsixBuildContext context)
		{
			// Shared between passes: holds the id/version pairs written by HandleTypeLibs, and
			// HandleTypeLibInterface only emits interfaces whose type library is in this set.
			var addedTypeLibs = new HashSet<TypeLibInfo>();
			// CLSIDs of proxy stubs already written, so a stub DLL used by several interfaces gets
			// a single ProxyStub entry.
			var addedInProcServers = new HashSet<string>();

			// Built before the interface pass because proxy stub CLSIDs are looked up in this map.
			var inProcServers = CollectInProcServer32(context);

			// Must run before the interface pass, which reads addedTypeLibs.
			TypeLibKeys
			.Select(typeLibKey => context.RegistryContext.FindNode(typeLibKey))
			.Where(node => node != null && node.Children.IsNotEmpty())
			.SelectMany(node => node.Children)
			.GroupBy(node => node.SubKey)
			.Select(nodeLookup => nodeLookup.Last())
			.ForEach(eachTypeLib => HandleTypeLibs(context, eachTypeLib, addedTypeLibs));

			InterfaceKeys
			.Select(interfaceKey => context.RegistryContext.FindNode(interfaceKey))
			.Where(node => node != null && node.Children.IsNotEmpty())
			.SelectMany(node => node.Children)
			.GroupBy(node => node.SubKey)
			.Select(nodeLookup => nodeLookup.Last())
			.ForEach(interfaceChild =>
			{
				// Both handlers run for each interface, so an interface that has both a TypeLib
				// and a ProxyStubClsid32 subkey yields two separate Interface entries.
				HandleTypeLibInterface(context, interfaceChild, addedTypeLibs);
				HandleProxyStubClsidInterface(context, interfaceChild, inProcServers, addedInProcServers);
			});

			// Independent of the earlier passes; it needs only the CLSID keys and the files in the
			// package.
			CollectLocalServer32(context)
			.ForEach(localServer => HandleLocalServer32(context, localServer.Value));
		}

		/// <summary>
		/// Expects the layout TypeLib\{id}\{version}\{locale}\win32|win64. It adds one Version per
		/// version/locale pair to the TypeLib entry for this id. The manifest arrays are reassigned
		/// only when at least one path node has a non-empty default value.
		/// </summary>
		private void HandleTypeLibs(MsixBuildContext context, MsixRegistryTreeNode typeLibNode, ICollection<TypeLibInfo> addedTypeLibs)
		{
			var win32Or64Nodes = SearchTypeLibWinXPath(typeLibNode);

			if (win32Or64Nodes.IsEmpty())
			{
				return;
			}

			// Manifest arrays are copied into lists so items can be added; additions take effect
			// only once the list is assigned back.
			var extensions = context.Manifest.Extensions.IsNotEmpty() ? context.Manifest.Extensions.ToList() : new List<object>();

			// Reuses the first Extension whose Item is empty or already a COM interface, so all
			// COM interface data shares one extension.
			var extension = extensions
			.Where(ext => ext is Extension)
			.Select(ext => ext as Extension)
			.Where((Extension ext) => ext.Item == null || ext.Item is CT_ComInterface)
			.FirstOrDefault();
			
			if (extension == null)
			{
				extension = new Extension();
				extensions.Add(extension);
			}

			extension.Category = ST_ExtensionCategory_Com.windowscomInterface;
			var comInterface = (extension.Item ?? (extension.Item = new CT_ComInterface())) as CT_ComInterface;

			var typeLibs = comInterface.TypeLib.IsNotEmpty() ? comInterface.TypeLib.ToList() : new List<CT_TypeLib>();

			// Compares the raw subkey with the stored Id, ignoring case, while a new entry stores
			// the FormatClsid form of the subkey.
			var typeLib = typeLibs
			.Where(tl => typeLibNode.SubKey.Equals(tl.Id, StringComparison.OrdinalIgnoreCase))
			.FirstOrDefault();

			if (typeLib == null)
			{
				 typeLib = new CT_TypeLib();
				 typeLib.Id = MsixFormatHelpers.FormatClsid(typeLibNode.SubKey);
				 typeLibs.Add(typeLib);
			}

			var hasTypeLibVersion = false;

			foreach (var win32Or64Node in win32Or64Nodes)
			{
				if (win32Or64Node.Parent == null || win32Or64Node.Parent.Parent == null)
				{
					continue;
				}

				// The default (unnamed) value of win32/win64 holds the library file path; nodes
				// without one add nothing.
				var executable = win32Or64Node.FindRegValueByName(null)?.Value?.ToString();
				if (executable.IsEmpty())
				{
					continue;
				}

				// Expansion uses the environment of the machine running the build, before the path
				// is mapped into the package.
				executable = Environment.ExpandEnvironmentVariables(executable);
				var executableTransformed = context.PathConverter.ConvertPathToMsixPath(executable);

				// By the layout above, the grandparent is the version node and the parent is the
				// locale node.
				var versionNumberNode = win32Or64Node.Parent.Parent;
				var localeIdNode = win32Or64Node.Parent;

				// FLAGS and HELPDIR sit beside the locale nodes, under the version node.
				var flagsNode = context.RegistryContext.FindNode(versionNumberNode, FlagsSubKey);
				var helpDirNode = context.RegistryContext.FindNode(versionNumberNode, HelpDirSubKey);

				var versionNumberValue = versionNumberNode?.SubKey;
				var localeIdValue = localeIdNode?.SubKey;
				var flagsValue = flagsNode?.FindRegValueByName(null)?.Value?.ToString();
				var helpDirValue = helpDirNode?.FindRegValueByName(null)?.Value?.ToString();

				var versions = typeLib.Version.IsNotEmpty() ? typeLib.Version.ToList() : new List<CT_TypeLibVersion>();

				// Matching on both version and locale lets win32 and win64 under one locale share
				// an entry: 1.0\0\win32 and 1.0\0\win64 give one Version with both Win32Path and
				// Win64Path set.
				var version = versions
				.Where(v => v.VersionNumber.IsNotEmpty() && v.VersionNumber.Equals(versionNumberValue, StringComparison.OrdinalIgnoreCase))
				.Where(v => string.Equals(v.LocaleId, localeIdValue, StringComparison.OrdinalIgnoreCase))
				.FirstOrDefault();

				// Flags and help directory are set only when the entry is created, not on reuse.
				if (version == null)
				{
					version = new CT_TypeLibVersion();
					version.VersionNumber = versionNumberValue;
					version.LocaleId = localeIdValue;
					version.LibraryFlag = flagsValue;
					version.HelpDirectory = context.PathConverter.ConvertPathToMsixPath(helpDirValue);
					versions.Add(version);
				}

				var path = new CT_TypeLibPath();
				path.Path = executableTransformed;

				if (Win32SubKey.Equals(win32Or64Node.SubKey, StringComparison.OrdinalIgnoreCase))
				{
					version.Win32Path = path;
				}

				if (Win64SubKey.Equals(win32Or64Node.SubKey, StringComparison.OrdinalIgnoreCase))
				{
					version.Win64Path = path;
				}
				
				// Reassigned on each iteration so later iterations find the versions that earlier
				// ones added.
				typeLib.Version = versions.ToArray();
				hasTypeLibVersion = true;
			}

			// Records every version of every type library in the extension, including libraries
			// added by earlier calls, not only this one.
			if (hasTypeLibVersion)
			{
				comInterface.TypeLib = typeLibs.ToArray();
				context.Manifest.Extensions = extensions.ToArray();

				typeLibs.ForEach(tl => 
				{
					(tl.Version ?? Enumerable.Empty<CT_TypeLibVersion>()).ForEach(ver => addedTypeLibs.Add(new TypeLibInfo(tl.Id, ver.VersionNumber)));
				});
			}
		}

		/// <summary>
		/// Walks the whole subtree but keeps only win32/win64 nodes exactly three levels below
		/// typeLibNode, so a version or locale key that happens to be named win32 is ignored.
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
		/// Reads the default value (type-library id) and the Version value of
		/// Interface\{iid}\TypeLib, then appends an Interface entry that uses the universal
		/// marshaler with that type library. Nothing is added unless the formatted id and the
		/// version exactly match a pair recorded by the type-library pass.
		/// </summary>
		private void HandleTypeLibInterface(MsixBuildContext context, MsixRegistryTreeNode interfaceNode, ICollection<TypeLibInfo> addedTypeLibs)
		{
			var typeLibNode = context.RegistryContext.FindNode(interfaceNode, TypeLibSubKey);
			if (typeLibNode == null)
			{
				return;
			}

			var typeLibId = typeLibNode.FindRegValueByName(null)?.Value?.ToString();
			var typeLibVersion = typeLibNode.FindRegValueByName(VersionValue)?.Value?.ToString();

			var typeLibInfo = new TypeLibInfo(MsixFormatHelpers.FormatClsid(typeLibId), typeLibVersion);
			// TypeLibInfo compares with ==, so the Version value must match the version subkey
			// text exactly, including case.
			if (typeLibId.IsEmpty() || typeLibVersion.IsEmpty() || !addedTypeLibs.Contains(typeLibInfo))
			{
				return;
			}

			var extensions = context.Manifest.Extensions.IsNotEmpty() ? context.Manifest.Extensions.ToList() : new List<object>();

			var extension = extensions
			.Where(ext => ext is Extension)
			.Select(ext => ext as Extension)
			.Where((Extension ext) => ext.Item == null || ext.Item is CT_ComInterface)
			.FirstOrDefault();
			
			if (extension == null)
			{
				extension = new Extension();
				extensions.Add(extension);
			}

			extension.Category = ST_ExtensionCategory_Com.windowscomInterface;
			var comInterface = (extension.Item ?? (extension.Item = new CT_ComInterface())) as CT_ComInterface;

			var interfaceEntry = new CT_Interface1();
			interfaceEntry.Id = MsixFormatHelpers.FormatClsid(interfaceNode.SubKey);

			var typeLibRef = new CT_TypeLibRef();
			typeLibRef.Id = MsixFormatHelpers.FormatClsid(typeLibId);
			typeLibRef.VersionNumber = typeLibVersion;
			
			// The paired Specified flag follows the XmlSerializer convention, under which the
			// boolean is written only when its flag is set.
			interfaceEntry.UseUniversalMarshaler = true;
			interfaceEntry.UseUniversalMarshalerSpecified = true;
			interfaceEntry.TypeLib = typeLibRef;
			// Appends without checking for an existing entry with the same id.
			var interfaces = comInterface.Interface.IsNotEmpty() ? comInterface.Interface.ToList() : new List<CT_Interface1>();
			interfaces.Add(interfaceEntry);
			comInterface.Interface = interfaces.ToArray();
		}

		/// <summary>
		/// The default value of ProxyStubClsid32 is a CLSID, looked up case-insensitively among the
		/// collected in-process servers. The server's DLL must be in the request and in the
		/// package. An Interface entry naming the stub is always added, and a ProxyStub entry only
		/// on the first use of that CLSID.
		/// </summary>
		private void HandleProxyStubClsidInterface(MsixBuildContext context, MsixRegistryTreeNode interfaceNode, IDictionary<string, InProcServer32> inProcServers, ICollection<string> addedInProcServers)
		{
			var proxyStubNode = context.RegistryContext.FindNode(interfaceNode, ProxyStubClsid32SubKey);
			if (proxyStubNode == null)
			{
				return;
			}

			var proxyStubId = proxyStubNode.FindRegValueByName(null)?.Value?.ToString();

			InProcServer32 inProcServer;
			if (proxyStubId.IsEmpty() || !inProcServers.TryGetValue(proxyStubId, out inProcServer))
			{
				return;
			}

			var inProcServerPath = Environment.ExpandEnvironmentVariables(inProcServer.Path);
			string inProcServerPathTransformed;

			// FilesInRequest maps a source path to its package path; the file must also be present
			// in FilesInPackage.
			if (!context.FilesInRequest.TryGetValue(inProcServerPath, out inProcServerPathTransformed)
			|| !context.FilesInPackage.Contains(inProcServerPathTransformed))
			{
				return;
			}

			var extensions = context.Manifest.Extensions.IsNotEmpty() ? context.Manifest.Extensions.ToList() : new List<object>();

			var extension = extensions
			.Where(ext => ext is Extension)
			.Select(ext => ext as Extension)
			.Where((Extension ext) => ext.Item == null || ext.Item is CT_ComInterface)
			.FirstOrDefault();
			
			if (extension == null)
			{
				extension = new Extension();
				extensions.Add(extension);
			}

			extension.Category = ST_ExtensionCategory_Com.windowscomInterface;
			var comInterface = (extension.Item ?? (extension.Item = new CT_ComInterface())) as CT_ComInterface;

			var comInterfaces = comInterface.Interface.IsNotEmpty() ? comInterface.Interface.ToList() : new List<CT_Interface1>();
			var formattedProxyStubId = MsixFormatHelpers.FormatClsid(proxyStubId);

			var interfaceEntry = new CT_Interface1();
			interfaceEntry.Id = MsixFormatHelpers.FormatClsid(interfaceNode.SubKey);
			interfaceEntry.ProxyStubClsid = formattedProxyStubId;
			comInterfaces.Add(interfaceEntry);
			comInterface.Interface = comInterfaces.ToArray();

			// Tracked by CLSID across calls through the shared set, so a stub shared by many
			// interfaces is listed once.
			if (!addedInProcServers.Contains(inProcServer.Id))
			{
				var proxyStubs = comInterface.ProxyStub.IsNotEmpty() ? comInterface.ProxyStub.ToList() : new List<CT_ProxyStub1>();

				var proxyStub = new CT_ProxyStub1();
				proxyStub.Id = formattedProxyStubId;
				proxyStub.Path = inProcServerPathTransformed;
				// The display name is the default value of the CLSID key itself.
				proxyStub.DisplayName = inProcServer.DisplayName;
				proxyStubs.Add(proxyStub);
				comInterface.ProxyStub = proxyStubs.ToArray();

				addedInProcServers.Add(inProcServer.Id);
			}
		}

		/// <summary>
		/// Adds the CLSID as a class of an exe server on an application, choosing only among
		/// applications that have CT_VisualElements with AppListEntrySpecified false. Among those,
		/// it takes the one whose executable directory is the longest prefix of the server's
		/// directory. For a server VFS\App\Sub\srv.exe, apps in VFS\App and VFS\App\Sub both match
		/// and the one in VFS\App\Sub wins. An executable at the package root has an empty
		/// directory, which prefixes every path. If no application qualifies, nothing is written.
		/// </summary>
		private void HandleLocalServer32(MsixBuildContext context, LocalServer32 localServer)
		{
			var expandedPath = Environment.ExpandEnvironmentVariables(localServer.Path);
			string localServerPathTransformed;

			if (!context.FilesInRequest.TryGetValue(expandedPath, out localServerPathTransformed))
			{
				return;
			}

			if (!context.FilesInPackage.Contains(localServerPathTransformed))
			{
				return;
			}

			var localServerDir = System.IO.Path.GetDirectoryName(localServerPathTransformed);

			var mainApplication = (context.Manifest.Applications ?? Enumerable.Empty<CT_ApplicationsApplication>())
				.Where(app => app.Executable.IsNotEmpty())
				.Where(app =>
				{
					var executableDir = System.IO.Path.GetDirectoryName(app.Executable);
					// A plain string prefix test, so a directory such as VFS\Ap also matches
					// VFS\App.
					return localServerDir.StartsWith(executableDir, StringComparison.OrdinalIgnoreCase);
				})
				.OrderByDescending(app => System.IO.Path.GetDirectoryName(app.Executable).Length)
				.Where(app =>
				{
					var visualElements = app.VisualElementsChoice as CT_VisualElements;
					return visualElements != null && !visualElements.AppListEntrySpecified;
				})
				.FirstOrDefault();

			if (mainApplication != null)
			{
				if (mainApplication.Extensions == null)
				{
					mainApplication.Extensions = new CT_ApplicationExtensions();
				}

				var applicationExtensions = mainApplication.Extensions.Items.IsNotEmpty() ? mainApplication.Extensions.Items.ToList() : new List<object>();

				// Reuses an Extension whose Item is empty, or a COM server that already lists this
				// executable; otherwise a new one is created.
				var extension = applicationExtensions
				.Where(ext => ext is Extension)
				.Select(ext => ext as Extension)
				.Where((Extension ext) => ext.Item == null || (ext.Item is CT_ComServer
					&& (((CT_ComServer) ext.Item).ExeServer ?? Enumerable.Empty<CT_ExeServer>()).Any(exe => exe.Executable.Equals(localServerPathTransformed, StringComparison.OrdinalIgnoreCase))))
				.FirstOrDefault();

				if (extension == null)
				{
					extension = new Extension();
					// The category is set only on a newly created extension.
					extension.Category = ST_ExtensionCategory_Com.windowscomServer;
					applicationExtensions.Add(extension);
					mainApplication.Extensions.Items = applicationExtensions.ToArray();
				}
				
				var comServer = (extension.Item ?? (extension.Item = new CT_ComServer())) as CT_ComServer;

				var exeServers = comServer.ExeServer.IsNotEmpty() ? comServer.ExeServer.ToList() : new List<CT_ExeServer>();

				var exeServer = exeServers
				.Where(exe => exe.Executable.Equals(localServerPathTransformed, StringComparison.OrdinalIgnoreCase))
				.FirstOrDefault();

				// One ExeServer per executable path; each CLSID served by that executable is
				// appended as a class.
				if (exeServer == null)
				{
					exeServer = new CT_ExeServer();
					exeServer.Executable = localServerPathTransformed;
					exeServers.Add(exeServer);
					comServer.ExeServer = exeServers.ToArray();
				}

				var classes = exeServer.Class.IsNotEmpty() ? exeServer.Class.ToList() : new List<CT_ExeServerClass>();
				var exeServerClass = new CT_ExeServerClass();
				exeServerClass.Id = MsixFormatHelpers.FormatClsid(localServer.Id);
				classes.Add(exeServerClass);
				exeServer.Class = classes.ToArray();
			}
		}

		/// <summary>
		/// Maps each CLSID subkey to the default value of its InProcServer32 key, with surrounding
		/// quote characters trimmed. The default value of the CLSID key becomes the display name.
		/// When a CLSID appears under several roots, the last in ClsidKeys order wins, and ids are
		/// compared case-insensitively.
		/// </summary>
		private IDictionary<string, InProcServer32> CollectInProcServer32(MsixBuildContext context)
		{
			return ClsidKeys
			.Select(key => context.RegistryContext.FindNode(key))
			.Where(node => node != null && node.Children.IsNotEmpty())
			.SelectMany(node => node.Children)
			.Select(node =>
			{
				var clsidValue = node.FindRegValueByName(null)?.Value?.ToString();
				var inProcServer32Node = context.RegistryContext.FindNode(node, InProcServer32SubKey);

				if (inProcServer32Node != null)
				{
					var inProcServer32Value = inProcServer32Node.FindRegValueByName(null)?.Value?.ToString();

					if (inProcServer32Value.IsNotEmpty())
					{
						return new InProcServer32(node.SubKey, clsidValue, inProcServer32Value.Trim('"'));
					}
				}

				return null;
			})
			.Where(inProcServer32 => inProcServer32 != null)
			.GroupBy(inProcServer32 => inProcServer32.Id, StringComparer.OrdinalIgnoreCase)
			.Select(inProcServer32Lookup => inProcServer32Lookup.Last())
			.ToDictionary(inProcServer32 => inProcServer32.Id, inProcServer32 => inProcServer32, StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Requires both a non-empty default value and a ServerExecutable value under
		/// LocalServer32, but the path is taken from the default value, with quotes trimmed.
		/// Duplicates are resolved as in CollectInProcServer32.
		/// </summary>
		private IDictionary<string, LocalServer32> CollectLocalServer32(MsixBuildContext context)
		{
			return ClsidKeys
			.Select(key => context.RegistryContext.FindNode(key))
			.Where(node => node != null && node.Children.IsNotEmpty())
			.SelectMany(node => node.Children)
			.Select(node =>
			{
				var localServer32Node = context.RegistryContext.FindNode(node, LocalServer32SubKey);

				if (localServer32Node != null)
				{
					var serverExecutableValue = localServer32Node.FindRegValueByName(null)?.Value?.ToString();
					var serverExecutableExpanded = localServer32Node.FindRegValueByName(ServerExecutableValue)?.Value?.ToString();

					if (serverExecutableValue.IsNotEmpty() && serverExecutableExpanded.IsNotEmpty())
					{
						return new LocalServer32(node.SubKey, serverExecutableValue.Trim('"'));
					}
				}

				return null;
			})
			.Where(localServer => localServer != null)
			.GroupBy(localServer => localServer.Id, StringComparer.OrdinalIgnoreCase)
			.Select(localServerLookup => localServerLookup.Last())
			.ToDictionary(localServer => localServer.Id, localServer => localServer, StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Value key for the shared type-library set: equality is ordinal and case-sensitive on
		/// both Id and VersionNumber, and the hash combines the same two fields.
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

			public override bool Equals(object obj)
			{
				var another = obj as TypeLibInfo;
				return another != null && Id == another.Id && VersionNumber == another.VersionNumber;
			}

			public override int GetHashCode()
			{
				var hashCode = (unchecked(-366149162 * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Id)) * -1521134295;
				return hashCode + EqualityComparer<string>.Default.GetHashCode(VersionNumber);
			}
		}

		/// <summary>
		/// Id is the CLSID subkey, DisplayName is the CLSID key's default value, and Path is the
		/// trimmed InProcServer32 value.
		/// </summary>
		private class InProcServer32
		{
			public InProcServer32(string id, string displayName, string path)
			{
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
		/// Id is the CLSID subkey, and Path is the trimmed default value of LocalServer32.
		/// </summary>
		private class LocalServer32
		{
			public LocalServer32(string id, string path)
			{
				Id = id;
				Path = path;
			}

			public string Id { get; }

			public string Path { get; }
		}
	}
}
