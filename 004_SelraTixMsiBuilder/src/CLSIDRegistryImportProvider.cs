/*
 * Imports COM registration keys from a captured registry tree as MSI registry rows, and ties each
 * key to the component that owns the COM server, type library or record file it names. Import
 * walks the CLSID, TypeLib and Record branches of each classes root. Once a file's component is
 * found, a set of Match and Create helpers follows references between keys (ProgID, CurVer, AppID,
 * Interface, Forward, ProxyStubClsid32, TreatAs) and passes each matching node to
 * CreateRegistryRowsForNode with that component. The static map decides which roots a helper
 * searches for a given root. IsImported checks skip nodes already taken, and they are the only
 * stop on the recursion between MatchCLSIDRegistries and MatchTypeLibInOtherCLSIDS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;

namespace SelraTix.Msi.Builder
{
	public class CLSIDRegistryImportProvider : DefaultRegistryImportProvider
	{
		/// <summary>
		/// Current-user classes root. Unlike the machine roots inherited from the base class, it is
		/// searched only on its own.
		/// </summary>
		private const string HKCUClassesKey = @"HKEY_CURRENT_USER\SOFTWARE\Classes";
		private const string CLSIDSubKey = "CLSID";
		private const string ProgIDSubKey = "ProgID";
		private const string VersionIndependentProgIDSubKey = "VersionIndependentProgID";
		private const string TypeLibSubKey = "TypeLib";
		private const string AppIDSubKey = "AppID";
		private const string ProxyStubClsid32SubKey = "ProxyStubClsid32";
		private const string AppIDRegistryName = "AppID";
		private const string InterfaceSubKey = "Interface";
		private const string ForwardSubKey = "Forward";
		private const string ComponentCategoriesSubKey = "Component Categories";
		private const string CurVerSubKey = "CurVer";
		private const string Win32SubKey = "win32";
		private const string Win64SubKey = "win64";
		private const string TreatAsSubKey = "TreatAs";
		private const string RecordSubKey = "Record";
		private const string CodeBaseValue = "CodeBase";

		/// <summary>
		/// Server subkeys tried, in this order, for every CLSID not yet imported. Each one whose
		/// default value resolves to a packaged file attaches the class to that file's component.
		/// </summary>
		private static readonly IReadOnlyCollection<string> COMEntryPoints =
			new List<string>
			{
				"InprocServer32",
				"InprocHandler",
				"LocalService",
				"LocalServer32"                
			}.AsReadOnly();

		/// <summary>
		/// Maps a classes root to the roots in which its related keys are looked up. The static
		/// constructor fills it once.
		/// </summary>
		private static readonly MultiMap<string, string> ClassesLocationsToSearchByKey = new MultiMap<string, string>();

		/// <summary>
		/// Each machine root maps to both the machine root and the WOW64 root. A class found under
		/// either view therefore has its ProgID, TypeLib, AppID and Interface keys matched in both.
		/// The current-user root maps only to itself.
		/// </summary>
		static CLSIDRegistryImportProvider()
		{
			ClassesLocationsToSearchByKey.Put(HKLMClassesKey, HKLMClassesKey);
			ClassesLocationsToSearchByKey.Put(HKLMClassesKey, HKLMWOW64ClassesKey);
			ClassesLocationsToSearchByKey.Put(HKLMWOW64ClassesKey, HKLMClassesKey);
			ClassesLocationsToSearchByKey.Put(HKLMWOW64ClassesKey, HKLMWOW64ClassesKey);
			ClassesLocationsToSearchByKey.Put(HKCUClassesKey, HKCUClassesKey);
		}

		/// <summary>
		/// Works in three passes per root: classes whose server file resolves, then type libraries
		/// whose win32 or win64 path resolves, then records whose CodeBase resolves. Only each
		/// entry's Key is used as the root to search.
		/// </summary>
		public override void Import(RegistryImportContext importContext)
		{
			foreach (var classesKey in ClassesLocationsToSearchByKey)
			{
				var clsidClassesNode = importContext.FindNode(CombineKey(classesKey.Key, CLSIDSubKey));
				if (clsidClassesNode != null)
				{
					foreach (var clsidNode in clsidClassesNode.Children)
					{
						// A CLSID already taken is skipped whole, for instance one taken under an
						// earlier root or by MatchTypeLibInOtherCLSIDS.
						if (!importContext.IsImported(clsidNode))
						{
							foreach (var comEntryPoint in COMEntryPoints)
							{
								// Returns the owning component key, or an empty string when no
								// server file matched. Only a match starts the related-key search.
								var fileToComponentMatch = CreateCOMRegistries(importContext, clsidNode, comEntryPoint);
								if (fileToComponentMatch.IsNotEmpty())
								{
									MatchCLSIDRegistries(importContext, clsidNode, classesKey.Key, fileToComponentMatch);
									// Type libraries whose registered path equals this server's
									// expanded path go to the same component, even when the class
									// does not name them.
									MatchTypeLibsWithCOMReference(importContext, GetCOMEntryPointPath(importContext, clsidNode, comEntryPoint), classesKey.Key, fileToComponentMatch);
								}
							}
						}
					}
				}

				var typeLibNode = importContext.FindNode(CombineKey(classesKey.Key, TypeLibSubKey));
				if (typeLibNode != null)
				{
					foreach (var typeLib in typeLibNode.Children)
					{
						// Null when no win32 or win64 path under the library resolves to a
						// packaged file.
						var component = GetTypeLibComponent(importContext, typeLib);
						if (component.IsNotEmpty())
						{
							// The TypeLib key itself goes first, then the interfaces, other
							// classes and AppIDs that refer to this library id.
							MatchAndCreateByKey(importContext, classesKey.Key, CombineKey(TypeLibSubKey, typeLib.SubKey), component);
							MatchTypeLibInterfaces(importContext, classesKey.Key, typeLib.SubKey, component);
							MatchTypeLibInOtherCLSIDS(importContext, classesKey.Key, typeLib.SubKey, component);
							MatchAppIDRegistries(importContext, classesKey.Key, typeLib.SubKey, component);
						}
					}
				}
				
				var recordNode = importContext.FindNode(CombineKey(classesKey.Key, RecordSubKey));
				if (recordNode != null)
				{
					foreach (var record in recordNode.Children)
					{
						var recordComponent = GetRecordComponent(importContext, record);
						if (recordComponent.IsNotEmpty())
						{
							MatchAndCreateByKey(importContext, classesKey.Key, CombineKey(RecordSubKey, record.SubKey), recordComponent);
						}
					}
				}
			}
		}

		private static string GetLocalPath(string fileUriString)
		{
			if (Uri.TryCreate(fileUriString, UriKind.Absolute, out var codebasePath))
			{
				return codebasePath.LocalPath;
			}

			return null;
		}

		/// <summary>
		/// Resolves a bare file name by combining it with each PATH entry in order and returning
		/// the first combination that has a file key. Returns null when none does, or when an entry
		/// makes the search throw, which ends the search at once.
		/// </summary>
		private string FindFileInEnvPathVariable(RegistryImportContext importContext, string fileName)
		{
			foreach (var pathEnvVar in importContext.PathEnvVariable)
			{
				try
				{
					var exeFullPath = System.IO.Path.Combine(pathEnvVar, fileName);
					if (importContext.FindFileKey(exeFullPath) != null)
					{
						return exeFullPath;
					}
				}
				catch
				{
					return null;
				}
			}

			return null;
		}

		/// <summary>
		/// Handles the class's own ProgID, version-independent ProgID, TypeLib and AppID references
		/// first. It then matches keys elsewhere that point back at this CLSID: ProgIDs, Component
		/// Categories and Interface keys named after it, proxy-stub interfaces and TreatAs classes.
		/// Every step gets the same component key.
		/// </summary>
		private void MatchCLSIDRegistries(RegistryImportContext importContext, RegistryImportTreeNode clsid, string classesKey, string componentKey)
		{
			CreateProgIDRegistries(importContext, clsid.Key, classesKey, componentKey);
			CreateVersionIndependentProgIDRegistries(importContext, clsid.Key, classesKey, componentKey);
			CreateTypeLibRegistries(importContext, clsid.Key, classesKey, componentKey);
			CreateAppIDRegistries(importContext, clsid, classesKey, componentKey);
			MatchProgIdWithCLSIDSubKeyRegistries(importContext, clsid.SubKey, classesKey, componentKey);
			MatchAndCreateByKey(importContext, classesKey, CombineKey(ComponentCategoriesSubKey, clsid.SubKey), componentKey);
			MatchAndCreateByKey(importContext, classesKey, CombineKey(InterfaceSubKey, clsid.SubKey), componentKey);
			MatchProxyStubInterfaces(importContext, classesKey, clsid.SubKey, componentKey);
			MatchTreatAsCLSIDS(importContext, classesKey, clsid.SubKey, componentKey);
		}

		/// <summary>
		/// Attaches the whole CLSID node when the default value of the given server subkey names a
		/// packaged file. A value without a backslash is first resolved through PATH, so
		/// "server.dll" becomes the first PATH directory plus "\server.dll" that has a file key. If
		/// that still finds nothing, the CodeBase value, a file URI, is tried as a local path. The
		/// component comes from the Component_ column of the File row whose key matched.
		/// </summary>
		private string CreateCOMRegistries(RegistryImportContext importContext, RegistryImportTreeNode clsid, string subKey)
		{
			var comNode = importContext.FindNode(CombineKey(clsid.Key, subKey));
			var componentToMatch = string.Empty;
			if (comNode != null)
			{
				var defaultRegValue = comNode.FindRegValueByName(null);
				if (defaultRegValue != null)
				{
					var pathValue = defaultRegValue.Value.SafeToString();
					if (!pathValue.Contains(@"\"))
					{
						pathValue = FindFileInEnvPathVariable(importContext, pathValue);
					}

					PathToKeySearchResult matchingKeyResult = SearchFileKey(importContext, pathValue);
					if (matchingKeyResult != null)
					{
						var fileTable = MsiDatabaseManager.GetDatabase().FindTable("File");
						componentToMatch = fileTable.FindRows()
							.Where("File", matchingKeyResult.Key)
							.GetSingleResult()["Component_"].ValueAsString();
					}
					else if (matchingKeyResult == null)
					{
						// When there is no CodeBase value, pathValue keeps its earlier value and
						// the search below repeats with it.
						var codeBaseValue = comNode.FindRegValueByName(CodeBaseValue);
						if (codeBaseValue != null)
						{
							pathValue = codeBaseValue.Value.SafeToString();
							pathValue = GetLocalPath(pathValue);
						}

						if (pathValue.IsNotEmpty())
						{
							matchingKeyResult = SearchFileKey(importContext, pathValue);
							if (matchingKeyResult != null)
							{
								var fileTable = MsiDatabaseManager.GetDatabase().FindTable("File");
								componentToMatch = fileTable.FindRows()
									.Where("File", matchingKeyResult.Key)
									.GetSingleResult()["Component_"].ValueAsString();
							}
						}
					}
				}

				if (componentToMatch.IsNotEmpty())
				{
					// The CLSID node is attached to the component, not just the server subkey.
					CreateRegistryRowsForNode(importContext, clsid, componentToMatch);
				}
			}

			return componentToMatch;
		}
		
		/// <summary>
		/// Walks the library's subtree and keeps the file key of the first win32 or win64 node
		/// whose default value resolves. Once the key is set, later nodes return at once. The key
		/// is then mapped to its component through the File table; without a key the method returns
		/// null.
		/// </summary>
		private string GetTypeLibComponent(RegistryImportContext importContext, RegistryImportTreeNode typeLib)
		{
			string fileKey = null;
			typeLib.WalkTreeDownWithAction(node =>
			{
				if (fileKey.IsNotEmpty())
				{
					return;
				}

				if (node.SubKey.Equals(Win32SubKey, StringComparison.OrdinalIgnoreCase) 
					|| node.SubKey.Equals(Win64SubKey, StringComparison.OrdinalIgnoreCase))
				{
					var pathValue = node.FindRegValueByName(null);
					if (pathValue != null && pathValue.Value.IsNotEmpty())
					{
						PathToKeySearchResult matchingKeyResult = SearchFileKey(importContext, pathValue.Value.SafeToString());
						if (matchingKeyResult != null)
						{
							fileKey = matchingKeyResult.Key;
						}
					}
				}
			});

			if (fileKey.IsNotEmpty())
			{
				return MsiDatabaseUtils.FindOrInitPredefinedTable("File")
					.FindRows()
					.Where("File", fileKey)
					.GetSingleResult()["Component_"]
					.ValueAsString();
			}

			return null;
		}
		
		/// <summary>
		/// Same pattern as GetTypeLibComponent, except that any node's CodeBase URI, converted by
		/// GetLocalPath, can supply the file.
		/// </summary>
		private string GetRecordComponent(RegistryImportContext importContext, RegistryImportTreeNode recordNode)
		{
			string fileKey = null;
			recordNode.WalkTreeDownWithAction(node =>
			{
				if (fileKey.IsNotEmpty())
				{
					return;
				}
				
				var pathValue = node.FindRegValueByName(CodeBaseValue);
				if (pathValue != null && pathValue.Value.IsNotEmpty())
				{
					string pathValueString = GetLocalPath(pathValue.Value.SafeToString());
					PathToKeySearchResult matchingKeyResult = SearchFileKey(importContext,
						pathValueString);
					if (matchingKeyResult != null)
					{
						fileKey = matchingKeyResult.Key;
					}
				}
			});

			if (fileKey.IsNotEmpty())
			{
				return MsiDatabaseUtils.FindOrInitPredefinedTable("File")
					.FindRows()
					.Where("File", fileKey)
					.GetSingleResult()["Component_"]
					.ValueAsString();
			}

			return null;
		}

		/// <summary>
		/// Returns the server's default value with surrounding double quotes removed, expanded by
		/// ExpandAndHandlePathsWithoutExtensions. Returns an empty string when the subkey or its
		/// default value is missing. MatchTypeLibsWithCOMReference compares type library paths
		/// against this result.
		/// </summary>
		private string GetCOMEntryPointPath(RegistryImportContext importContext, RegistryImportTreeNode clsid, string comEntryPoint)
		{
			var comNode = importContext.FindNode(CombineKey(clsid.Key, comEntryPoint));
			if (comNode != null)
			{
				var defaultRegValue = comNode.FindRegValueByName(null);
				if (defaultRegValue != null)
				{
					//InprocServer32 key may have quotation marks around the Value for some reason when packaging some apps
					return DbFileNameUtils.ExpandAndHandlePathsWithoutExtensions(defaultRegValue.Value.SafeToString().Trim(new [] { '\"' }));
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Attaches the key named by the class's ProgID value under every search root, then any
		/// ProgID whose CurVer points at it.
		/// </summary>
		private void CreateProgIDRegistries(RegistryImportContext importContext, string clsidKey, string classesKeyToSearch, string componentKey)
		{
			var progIdNode = importContext.FindNode(CombineKey(clsidKey, ProgIDSubKey));
			if (progIdNode != null)
			{
				var defaultRegValue = progIdNode.FindRegValueByName(null);
				if (defaultRegValue != null && defaultRegValue.Value.SafeToString().IsNotEmpty())
				{
					MatchAndCreateByKey(importContext, classesKeyToSearch, defaultRegValue.Value.SafeToString(), componentKey);
					MatchProgIdUnderCurVer(importContext, classesKeyToSearch, defaultRegValue.Value.SafeToString(), componentKey);
				}
			}
		}

		/// <summary>
		/// Scans every direct child of each search root. For example, with progId "App.Doc.1", a
		/// key "App.Doc" whose CurVer default value is "App.Doc.1" is attached.
		/// </summary>
		private void MatchProgIdUnderCurVer(RegistryImportContext importContext, string classesKey, string progId, string componentKey)
		{
			foreach (var key in ClassesLocationsToSearchByKey[classesKey])
			{
				var regKeyNode = importContext.FindNode(key);
				if (regKeyNode != null)
				{
					foreach (var progIdNode in regKeyNode.Children)
					{
						if (!importContext.IsImported(progIdNode))
						{
							var curVerNode = importContext.FindNode(CombineKey(progIdNode.Key, CurVerSubKey));
							if (curVerNode != null)
							{
								var defaultRegValue = curVerNode.FindRegValueByName(null);
								if (defaultRegValue != null && progId.Equals(defaultRegValue.Value.SafeToString(), StringComparison.OrdinalIgnoreCase))
								{
									CreateRegistryRowsForNode(importContext, progIdNode, componentKey);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The version-independent ProgID is attached only as a key of that name; no CurVer scan
		/// follows here.
		/// </summary>
		private void CreateVersionIndependentProgIDRegistries(RegistryImportContext importContext, string clsidKey, string classesKeyToSearch, string componentKey)
		{
			var versionIndependentProgIdNode = importContext.FindNode(CombineKey(clsidKey, VersionIndependentProgIDSubKey));
			if (versionIndependentProgIdNode != null)
			{
				var defaultRegValue = versionIndependentProgIdNode.FindRegValueByName(null);
				if (defaultRegValue != null && defaultRegValue.Value.SafeToString().IsNotEmpty())
				{
					MatchAndCreateByKey(importContext, classesKeyToSearch, CombineKey(defaultRegValue.Value.SafeToString()), componentKey);
				}
			}
		}

		/// <summary>
		/// Takes the library id from the class's TypeLib default value, then runs the same four
		/// matches that Import runs for a library found on its own.
		/// </summary>
		private void CreateTypeLibRegistries(RegistryImportContext importContext, string clsidKey, string classesKeyToSearch, string componentKey)
		{
			var typeLibNode = importContext.FindNode(CombineKey(clsidKey, TypeLibSubKey));
			if (typeLibNode != null)
			{
				var defaultRegValue = typeLibNode.FindRegValueByName(null);
				if (defaultRegValue != null && defaultRegValue.Value.SafeToString().IsNotEmpty())
				{
					MatchAndCreateByKey(importContext, classesKeyToSearch, CombineKey(TypeLibSubKey, defaultRegValue.Value.SafeToString()), componentKey);
					MatchTypeLibInterfaces(importContext, classesKeyToSearch, defaultRegValue.Value.SafeToString(), componentKey);
					MatchTypeLibInOtherCLSIDS(importContext, classesKeyToSearch, defaultRegValue.Value.SafeToString(), componentKey);
					MatchAppIDRegistries(importContext, classesKeyToSearch, defaultRegValue.Value.SafeToString(), componentKey);
				}
			}
		}

		/// <summary>
		/// Reads the AppID named value on the CLSID node itself. It attaches AppID\{value} and any
		/// other AppID child whose own AppID value equals it.
		/// </summary>
		private void CreateAppIDRegistries(RegistryImportContext importContext, RegistryImportTreeNode clsid, string classesKeyToSearch, string componentKey)
		{
			var appIdRegValue = clsid.FindRegValueByName(AppIDRegistryName);
			if (appIdRegValue != null && appIdRegValue.Value.IsNotEmpty())
			{
				var appIdValue = appIdRegValue.Value.SafeToString();
				if (appIdValue.IsNotEmpty())
				{
					MatchAndCreateByKey(importContext, classesKeyToSearch, CombineKey(AppIDRegistryName, appIdValue), componentKey);
					MatchAppIDRegistries(importContext, classesKeyToSearch, appIdValue, componentKey);
				}
			}
		}

		/// <summary>
		/// Matches the AppID named value of each unimported AppID child against regValue, ignoring
		/// case.
		/// </summary>
		private void MatchAppIDRegistries(RegistryImportContext importContext, string classesKey, string regValue, string componentKey)
		{
			foreach (var key in ClassesLocationsToSearchByKey[classesKey])
			{
				var appIdKey = CombineKey(key, AppIDRegistryName);
				var clsidWin32Node = importContext.FindNode(appIdKey);
				if (clsidWin32Node != null)
				{
					foreach (var appIdNode in clsidWin32Node.Children)
					{
						if (!importContext.IsImported(appIdNode))
						{
							var appIdRegValue = appIdNode.FindRegValueByName(AppIDRegistryName);
							if (appIdRegValue != null && regValue.Equals(appIdRegValue.Value.SafeToString(), StringComparison.OrdinalIgnoreCase))
							{
								CreateRegistryRowsForNode(importContext, appIdNode, componentKey);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Walks the whole subtree of each unimported library. One default value equal to comPath,
		/// ignoring case, is enough to attach the whole library node.
		/// </summary>
		private void MatchTypeLibsWithCOMReference(RegistryImportContext importContext, string comPath, string classesKey, string componentKey)
		{
			foreach (var key in ClassesLocationsToSearchByKey[classesKey])
			{
				var typeLibKey = CombineKey(key, TypeLibSubKey);
				var typeLibNode = importContext.FindNode(typeLibKey);
				if (typeLibNode != null)
				{
					foreach (var typeLib in typeLibNode.Children)
					{
						if (!importContext.IsImported(typeLib))
						{
							var matchFound = false;
							typeLib.WalkTreeDownWithAction(node =>
							{
								var defaultRegValue = node.FindRegValueByName(null);
								matchFound |= defaultRegValue != null && comPath.Equals(defaultRegValue.Value.SafeToString(), StringComparison.OrdinalIgnoreCase);
							});

							if (matchFound)
							{
								CreateRegistryRowsForNode(importContext, typeLib, componentKey);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Attaches the node at root plus subKeyInClasses in each search root when that node exists
		/// and is not yet imported. Missing keys are ignored.
		/// </summary>
		private void MatchAndCreateByKey(RegistryImportContext importContext, string classesKey, string subKeyInClasses, string componentKey)
		{
			foreach (var key in ClassesLocationsToSearchByKey[classesKey])
			{
				var lookupKey = CombineKey(key, subKeyInClasses);
				var classesSubKeyNode = importContext.FindNode(lookupKey);
				if (classesSubKeyNode != null && !importContext.IsImported(classesSubKeyNode))
				{
					CreateRegistryRowsForNode(importContext, classesSubKeyNode, componentKey);
				}
			}
		}

		/// <summary>
		/// Attaches Interface keys whose TypeLib default value equals the library id. The check
		/// uses string.Equals against the raw value, so it is exact and case-sensitive. Each match
		/// also pulls in interfaces forwarded to it, searched from the root where the match was
		/// found.
		/// </summary>
		private void MatchTypeLibInterfaces(RegistryImportContext importContext, string classesKey, string typeLibToSearch, string componentKey)
		{
			foreach (var key in ClassesLocationsToSearchByKey[classesKey])
			{
				var interfaceKey = CombineKey(key, InterfaceSubKey);
				var interfaceNode = importContext.FindNode(interfaceKey);
				if (interfaceNode != null)
				{
					foreach (var interfaceSubKeyNode in interfaceNode.Children)
					{
						if (!importContext.IsImported(interfaceSubKeyNode))
						{
							var typeLibNode = importContext.FindNode(CombineKey(interfaceSubKeyNode.Key, TypeLibSubKey));
							if (typeLibNode != null)
							{
								var defaultRegValue = typeLibNode.FindRegValueByName(null);
								if (typeLibToSearch.Equals(defaultRegValue?.Value))
								{
									CreateRegistryRowsForNode(importContext, interfaceSubKeyNode, componentKey);
									MatchForwardInterfaces(importContext, key, interfaceSubKeyNode.SubKey, componentKey);
								}
							}
						}
					}                    
				}
			}
		}

		/// <summary>
		/// Every other unimported class that names the same library is attached, then runs the full
		/// MatchCLSIDRegistries, which calls back here through CreateTypeLibRegistries. Only the
		/// IsImported test on each candidate guards against handling a class twice.
		/// </summary>
		private void MatchTypeLibInOtherCLSIDS(RegistryImportContext importContext, string classesKey, string typeLibToSearch, string componentKey)
		{
			foreach (var key in ClassesLocationsToSearchByKey[classesKey])
			{
				var clsidKey = CombineKey(key, CLSIDSubKey);
				var clsidNode = importContext.FindNode(clsidKey);
				if (clsidNode != null)
				{
					foreach (var clsidSubKeyNode in clsidNode.Children)
					{
						if (!importContext.IsImported(clsidSubKeyNode))
						{
							var typeLibNode = importContext.FindNode(CombineKey(clsidSubKeyNode.Key, TypeLibSubKey));
							if (typeLibNode != null)
							{
								var defaultRegValue = typeLibNode.FindRegValueByName(null);
								if (typeLibToSearch != null 
									&& defaultRegValue != null 
									&& typeLibToSearch.Equals(defaultRegValue.Value.SafeToString(), StringComparison.OrdinalIgnoreCase))
								{
									CreateRegistryRowsForNode(importContext, clsidSubKeyNode, componentKey);
									MatchCLSIDRegistries(importContext, clsidSubKeyNode, key, componentKey);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Attaches interfaces whose Forward default value equals interfaceToSearch, again using an
		/// exact comparison.
		/// </summary>
		private void MatchForwardInterfaces(RegistryImportContext importContext, string classesKey, string interfaceToSearch, string componentKey)
		{
			foreach (var key in ClassesLocationsToSearchByKey[classesKey])
			{
				var interfaceKey = CombineKey(key, InterfaceSubKey);
				var interfaceNode = importContext.FindNode(interfaceKey);
				if (interfaceNode != null)
				{
					foreach (var interfaceSubKeyNode in interfaceNode.Children)
					{
						if (!importContext.IsImported(interfaceSubKeyNode))
						{
							var forwardNode = importContext.FindNode(CombineKey(interfaceSubKeyNode.Key, ForwardSubKey));
							if (forwardNode != null)
							{
								var defaultRegValue = forwardNode.FindRegValueByName(null);
								if (defaultRegValue != null && defaultRegValue != null && interfaceToSearch.Equals(defaultRegValue.Value))
								{
									CreateRegistryRowsForNode(importContext, interfaceSubKeyNode, componentKey);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Scans every direct child of each search root for a CLSID subkey whose default value
		/// equals this class id, ignoring case. Matching ProgID keys are attached together with
		/// their CurVer references.
		/// </summary>
		private void MatchProgIdWithCLSIDSubKeyRegistries(RegistryImportContext importContext, string clsid, string classesKey, string componentKey)
		{
			foreach (var key in ClassesLocationsToSearchByKey[classesKey])
			{
				var regKeyNode = importContext.FindNode(key);
				if (regKeyNode != null)
				{
					foreach (var progIdNode in regKeyNode.Children)
					{
						if (!importContext.IsImported(progIdNode))
						{
							var clsidNode = importContext.FindNode(CombineKey(progIdNode.Key, CLSIDSubKey));
							if (clsidNode != null)
							{
								var defaultRegValue = clsidNode.FindRegValueByName(null);
								if (defaultRegValue != null && clsid.Equals(defaultRegValue.Value.SafeToString(), StringComparison.OrdinalIgnoreCase))
								{
									CreateRegistryRowsForNode(importContext, progIdNode, componentKey);
									MatchProgIdUnderCurVer(importContext, key, progIdNode.SubKey, componentKey);
									// Related keys of the referenced class are matched under
									// the root where this ProgID was found.
									var classNode = importContext.FindNode(CombineKey(CombineKey(key, CLSIDSubKey), clsid));
									if (classNode != null)
									{
										MatchCLSIDRegistries(importContext, classNode, key, componentKey);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Interfaces marshalled by this class, whose ProxyStubClsid32 default value equals the
		/// class id, belong to the same component.
		/// </summary>
		private void MatchProxyStubInterfaces(RegistryImportContext importContext, string classesKey, string clsidToSearch, string componentKey)
		{
			foreach (var key in ClassesLocationsToSearchByKey[classesKey])
			{
				var interfaceKey = CombineKey(key, InterfaceSubKey);
				var interfaceNode = importContext.FindNode(interfaceKey);
				if (interfaceNode != null)
				{
					foreach (var interfaceSubKeyNode in interfaceNode.Children)
					{
						if (!importContext.IsImported(interfaceSubKeyNode))
						{
							var proxyStubClsidNode = importContext.FindNode(CombineKey(interfaceSubKeyNode.Key, ProxyStubClsid32SubKey));
							if (proxyStubClsidNode != null)
							{
								var defaultRegValue =
									proxyStubClsidNode.FindRegValueByName(
										null);
								if (defaultRegValue != null && clsidToSearch.Equals(defaultRegValue.Value.SafeToString(), StringComparison.OrdinalIgnoreCase))
								{
									CreateRegistryRowsForNode(importContext, interfaceSubKeyNode, componentKey);
								}
							}
						}
					}                    
				}
			}
		}

		/// <summary>
		/// Unlike the other helpers, searches only the given root, not its mapped roots. It also
		/// skips classes whose TreatAs node is already imported.
		/// </summary>
		private void MatchTreatAsCLSIDS(RegistryImportContext importContext, string classesKey, string clsid, string componentKey)
		{
			var clsidKey = CombineKey(classesKey, CLSIDSubKey);
			var clsidNode = importContext.FindNode(clsidKey);
			if (clsidNode != null)
			{
				foreach (var clsidSubKeyNode in clsidNode.Children)
				{
					if (!importContext.IsImported(clsidSubKeyNode))
					{
						var treatAsNode = importContext.FindNode(CombineKey(clsidSubKeyNode.Key, TreatAsSubKey));
						if (treatAsNode != null && !importContext.IsImported(treatAsNode))
						{
							var defaultRegValue = treatAsNode.FindRegValueByName(null);
							if (defaultRegValue != null && clsid.Equals(defaultRegValue.Value.SafeToString(), StringComparison.OrdinalIgnoreCase))
							{
								CreateRegistryRowsForNode(importContext, clsidSubKeyNode, componentKey);

								//break the search because the top level keys are unique while the clsid may reference multiple times
								break;
							}
						}
					}
				}                    
			}
		}
	}
}
