/*
 * Turns the imported registry tree into MSI Registry rows for COM servers and type libraries,
 * giving each row to the component that installs the file the registration points at. Import makes
 * two passes over each classes root. The first pass works through the CLSID entries and the second
 * through the TypeLib entries. Once a CLSID or TypeLib is tied to a component through the File
 * table, the Match* helpers search the related keys (ProgIDs, interfaces, AppIDs, categories,
 * TreatAs) under that root and its mapped roots, and import whatever refers back to the same
 * server. Every helper skips nodes the shared import context already marks as imported, so a key
 * goes to the first component that claims it.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Shared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Services
{
    public class CLSIDRegistryImportProvider : DefaultRegistryImportProvider
    {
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

        /// <summary>
        /// Subkey names of a CLSID whose default value names the server file; Import tries them in
        /// this order for every CLSID.
        /// </summary>
        public static IReadOnlyCollection<string> COMEntryPoints = new List<string> { "InprocServer32", "InprocHandler", "LocalService", "LocalServer32" }.AsReadOnly();

        /// <summary>
        /// Maps a classes root to the roots searched for entries related to it. Each HKLM classes
        /// root maps to both the native and the WOW6432Node views, so 32-bit and 64-bit
        /// registrations of one server match each other. The HKCU classes root maps only to itself.
        /// </summary>
        private static readonly MultiMap<string, string> ClassesLocationsToSearchByKey = new MultiMap<string, string>();

        static CLSIDRegistryImportProvider()
        {
            ClassesLocationsToSearchByKey.Put(HKLMClassesKey, HKLMClassesKey);
            ClassesLocationsToSearchByKey.Put(HKLMClassesKey, HKLMWOW64ClassesKey);
            ClassesLocationsToSearchByKey.Put(HKLMWOW64ClassesKey, HKLMClassesKey);
            ClassesLocationsToSearchByKey.Put(HKLMWOW64ClassesKey, HKLMWOW64ClassesKey);
            ClassesLocationsToSearchByKey.Put(HKCUClassesKey, HKCUClassesKey);
        }

        /// <summary>
        /// Overrides the base import, which would send the whole tree to the default components.
        /// Keys that no COM server or type library claims are left unimported here.
        /// </summary>
        public override void Import(RegistryImportContext importContext)
        {
            // Each entry supplies a classes root as its Key. Related-key lookups then go through
            // the multimap using that root.
            foreach (var ckp in ClassesLocationsToSearchByKey)
            {
                var clsidNode = importContext.FindNode(CombineKey(ckp.Key, CLSIDSubKey));
                if (clsidNode != null)
                {
                    foreach (var clsid in clsidNode.Children)
                    {
                        // A CLSID claimed earlier, for example through another CLSID's TypeLib or
                        // ProgID match, is skipped so it keeps its first component.
                        if (!importContext.IsImported(clsid))
                        {
                            // The loop keeps going after an entry point succeeds. A later entry
                            // point that resolves to another file still runs its matching, but
                            // nodes that are already imported are skipped.
                            foreach (string comEntryPoint in COMEntryPoints)
                            {
                                string componentKey = CreateCOMRegistries(importContext, clsid, comEntryPoint);
                                // An empty key means the entry point is missing, has no default
                                // value, or names a file that has no File row. In each of these
                                // cases no related keys are searched for this entry point.
                                if (componentKey.IsNotEmpty())
                                {
                                    MatchCLSIDRegistries(importContext, clsid, ckp.Key, componentKey);
                                    // The entry point's expanded path is handed on so that type
                                    // libraries whose win32/win64 value names the same file are
                                    // claimed as well.
                                    MatchTypeLibsWithCOMReference(importContext, GetCOMEntryPointPath(importContext, clsid, comEntryPoint), ckp.Key, componentKey);
                                }
                            }
                        }
                    }
                }

                // Second pass: type libraries that no CLSID claimed are tied to a component
                // through their own win32/win64 file paths.
                var typeLibNode = importContext.FindNode(CombineKey(ckp.Key, TypeLibSubKey));
                if (typeLibNode != null)
                {
                    foreach (var typeLib in typeLibNode.Children)
                    {
                        // Null when no win32/win64 value under the type library resolves to a
                        // file, and the type library is then left alone.
                        var componentKey = GetTypeLibComponent(importContext, typeLib);
                        if (componentKey.IsNotEmpty())
                        {
                            // Imports TypeLib\{id} under every mapped root. MatchAndCreateByKey
                            // skips it if the first pass already took it.
                            MatchAndCreateByKey(importContext, ckp.Key, CombineKey(TypeLibSubKey, typeLib.SubKey), componentKey);
                            MatchTypeLibInterfaces(importContext, ckp.Key, typeLib.SubKey, componentKey);
                            MatchTypeLibInOtherCLSIDS(importContext, ckp.Key, typeLib.SubKey, componentKey);
                            #region TypeLib based AppID
                            // These entries are placed for each TypeLib which is registered under AppID, 
                            // since we don't track statistics of AppID launching, it is enough to add only this registries

                            MatchTypeLibBasedAppIDRegistries(importContext, ckp.Key, typeLib.SubKey, componentKey);
                            #endregion
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Imports every key tied to one CLSID under the given component. ProgIDMatching and
        /// TypeLib matching can reach other CLSIDs and call back into this method, which makes the
        /// search recursive.
        /// </summary>
        private void MatchCLSIDRegistries(RegistryImportContext context, RegistryImportTreeNode clsid, string classesKey, string componentKey)
        {
            CreateProgIDRegistries(context, clsid.Key, classesKey, componentKey);
            CreateVersionIndependentProgIDRegistries(context, clsid.Key, classesKey, componentKey);
            CreateTypeLibRegistries(context, clsid.Key, classesKey, componentKey);
            CreateAppIDRegistries(context, clsid, classesKey, componentKey);
            // This call may recurse into MatchCLSIDRegistries. It only does so after the matched
            // ProgID node has been imported, so the nested pass does not pick that ProgID up
            // again.
            MatchProgIdWithCLSIDSubKeyRegistries(context, clsid.SubKey, classesKey, componentKey);

            // Component Categories\{clsid} and Interface\{clsid} are looked up by the CLSID's own
            // subkey name under each mapped root.
            MatchAndCreateByKey(context, classesKey, CombineKey(ComponentCategoriesSubKey, clsid.SubKey), componentKey);

            MatchAndCreateByKey(context, classesKey, CombineKey(InterfaceSubKey, clsid.SubKey), componentKey);
            MatchProxyStubInterfaces(context, classesKey, clsid.SubKey, componentKey);

            // Unlike the other helpers, this one searches only the given classes root and not its
            // mapped roots.
            MatchTreatAsCLSIDS(context, classesKey, clsid.SubKey, componentKey);
        }

        /// <summary>
        /// For the given CLSID, search for CLSID\{GUID}\(Local|Inproc){Server|Handler}(32)\ registry node, read its value, search the corresponding file in the File table and, if found, create registry rows for the CLSID node under that file's component
        /// </summary>
        /// <returns>Component key of the corresponding File row</returns>
        private string CreateCOMRegistries(RegistryImportContext importContext, RegistryImportTreeNode clsid, string subKey)
        {
            var registryImportTreeNode = importContext.FindNode(CombineKey(clsid.Key, subKey));
            var keyPath = string.Empty;
            if (registryImportTreeNode != null)
            {
                // A null name selects the key's default value, which holds the server path.
                var registryImportItem = registryImportTreeNode.FindRegValueByName(null);
                if (registryImportItem != null)
                {
                    var searchResult = SearchFileKey(importContext, registryImportItem.Value.SafeToString());
                    if (searchResult != null)
                    {
                        // The file key found by SearchFileKey selects one File row, and that row's
                        // Component column becomes the component for the CLSID subtree.
                        var fileTable = MsiDatabaseManager.GetDatabase().FindTable(MsiTableConstants.File);
                        keyPath = fileTable
                            .FindRows()
                              .Where(MsiTableConstants.File, searchResult.Key)
                            .GetSingleResult()[MsiTableConstants.File_Column_Component].ValueAsString();
                    }
                }
                // The CLSID subtree is imported only after a component is found. Otherwise it
                // stays free for later CLSID or TypeLib matches.
                if (keyPath.IsNotEmpty())
                {
                    CreateRegistryRowsForNode(importContext, clsid, keyPath);
                }
            }
            return keyPath;
        }

        /// <summary>
        /// Walks the whole type library subtree and resolves the file named by the first win32 or
        /// win64 key it reaches. It returns that file's component, or null.
        /// </summary>
        private string GetTypeLibComponent(RegistryImportContext context, RegistryImportTreeNode typeLib)
        {
            string fileKey = null;
            typeLib.WalkTreeDownWithAction(node =>
            {
                // WalkTreeDownWithAction cannot be stopped early, so once a file is found the
                // remaining nodes are skipped here.
                if (fileKey.IsNotEmpty())
                {
                    return;
                }
                // Only the win32/win64 keys, found under a type library's version and locale
                // subkeys, carry the library file path. Both are tried, in case-insensitive order.
                if (node.SubKey.Equals(Win32SubKey, StringComparison.OrdinalIgnoreCase) ||
                                            node.SubKey.Equals(Win64SubKey, StringComparison.OrdinalIgnoreCase))
                {
                    var valueData = node.FindRegValueByName(null);
                    if (valueData != null && valueData.Value.IsNotEmpty())
                    {
                        var searchResult = SearchFileKey(context, valueData.Value.SafeToString());
                        if (searchResult != null)
                        {
                            fileKey = searchResult.Key;
                        }
                    }
                }
            });
            if (fileKey.IsNotEmpty())
            {
                var fileTable = MsiDatabaseUtils.FindOrInitPredefinedTable(MsiTableConstants.File);
                return fileTable
                    .FindRows()
                      .Where(MsiTableConstants.File, fileKey)
                    .GetSingleResult()[MsiTableConstants.File_Column_Component].ValueAsString();
            }
            return null;
        }        

        /// <summary>
        /// Produces the server path as written under the entry point, for comparison with type
        /// library file values. It returns an empty string when the entry point or its default
        /// value is missing.
        /// </summary>
        private string GetCOMEntryPointPath(RegistryImportContext importContext, RegistryImportTreeNode clsid, string comEntryPoint)
        {
            var registryImportTreeNode = importContext.FindNode(CombineKey(clsid.Key, comEntryPoint));
            if (registryImportTreeNode != null)
            {
                var registryImportItem = registryImportTreeNode.FindRegValueByName(null);
                if (registryImportItem != null)
                {
                    // Surrounding quotes are trimmed first, so a quoted path such as "C:\x\a.dll"
                    // compares equal to an unquoted one.
                    return registryImportItem.Value.SafeToString().Trim('"').ExpandAndHandlePathsWithoutExtensions();
                }
            }
            return string.Empty;
        }        

        /// <summary>
        /// The CLSID's ProgID default value names a key directly under the classes root. That key
        /// is imported together with any version-independent ProgID whose CurVer points at it.
        /// </summary>
        private void CreateProgIDRegistries(RegistryImportContext importContext, string clsidKey, string classesKeyToSearch, string componentKey)
        {
            var progIDNode = importContext.FindNode(CombineKey(clsidKey, ProgIDSubKey));
            if (progIDNode != null)
            {
                var registryImportItem = progIDNode.FindRegValueByName(null);
                if (registryImportItem != null && registryImportItem.Value.SafeToString().IsNotEmpty())
                {
                    MatchAndCreateByKey(importContext, classesKeyToSearch, registryImportItem.Value.SafeToString(), componentKey);
                    // A version-independent ProgID lists the versioned ProgID in its CurVer value,
                    // so it is found by reverse lookup.
                    MatchProgIdUnderCurVer(importContext, classesKeyToSearch, registryImportItem.Value.SafeToString(), componentKey);
                }
            }
        }

        /// <summary>
        /// Scans every direct child of each mapped classes root for a CurVer default value equal to
        /// progId, ignoring case. Each match imports that whole child key.
        /// </summary>
        private void MatchProgIdUnderCurVer(RegistryImportContext importContext, string classesKey, string progId, string componentKey)
        {
            foreach (var mappedKey in ClassesLocationsToSearchByKey[classesKey])
            {
                var node = importContext.FindNode(mappedKey);
                if (node != null)
                {
                    foreach (var classNode in node.Children)
                    {
                        if (!importContext.IsImported(classNode))
                        {
                            var curVerNode = importContext.FindNode(CombineKey(classNode.Key, CurVerSubKey));
                            if (curVerNode != null)
                            {
                                var registryImportItem = curVerNode.FindRegValueByName(null);
                                if (registryImportItem != null && progId.Equals(registryImportItem.Value.SafeToString(), StringComparison.OrdinalIgnoreCase))
                                {
                                    CreateRegistryRowsForNode(importContext, classNode, componentKey);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Imports the key named by the CLSID's VersionIndependentProgID default value under each
        /// mapped classes root.
        /// </summary>
        private void CreateVersionIndependentProgIDRegistries(RegistryImportContext importContext, string clsidKey, string classesKeyToSearch, string componentKey)
        {
            var versionIndependentProgIDNode = importContext.FindNode(CombineKey(clsidKey, VersionIndependentProgIDSubKey));
            if (versionIndependentProgIDNode != null)
            {
                var registryImportItem = versionIndependentProgIDNode.FindRegValueByName(null);
                if (registryImportItem != null && registryImportItem.Value.SafeToString().IsNotEmpty())
                {
                    MatchAndCreateByKey(importContext, classesKeyToSearch, CombineKey(registryImportItem.Value.SafeToString()), componentKey);
                }
            }
        }

        /// <summary>
        /// Follows the CLSID's TypeLib default value and imports that type library together with
        /// its interfaces, the other CLSIDs that use it, and the AppIDs that refer to it. Import's
        /// TypeLib pass performs the same steps.
        /// </summary>
        private void CreateTypeLibRegistries(RegistryImportContext importContext, string clsidKey, string classesKeyToSearch, string componentKey)
        {
            var typeLibProgIDNode = importContext.FindNode(CombineKey(clsidKey, TypeLibSubKey));
            if (typeLibProgIDNode != null)
            {
                var registryImportItem = typeLibProgIDNode.FindRegValueByName(null);
                if (registryImportItem != null && registryImportItem.Value.SafeToString().IsNotEmpty())
                {
                    MatchAndCreateByKey(importContext, classesKeyToSearch, CombineKey(TypeLibSubKey, registryImportItem.Value.SafeToString()), componentKey);
                    MatchTypeLibInterfaces(importContext, classesKeyToSearch, registryImportItem.Value.SafeToString(), componentKey);
                    // Can pull in further CLSIDs, and MatchCLSIDRegistries runs on each of them in
                    // turn.
                    MatchTypeLibInOtherCLSIDS(importContext, classesKeyToSearch, registryImportItem.Value.SafeToString(), componentKey);
                    #region TypeLib based AppID
                    // These entries are placed for each TypeLib which is registered under AppID, 
                    // since we don't track statistics of AppID launching, it is enough to add only this registries

                    MatchTypeLibBasedAppIDRegistries(importContext, classesKeyToSearch, registryImportItem.Value.SafeToString(), componentKey);
                    #endregion
                }
            }
        }

        /// <summary>
        /// AppID here is a named value on the CLSID key itself, not a subkey. Its value names the
        /// key under AppID that gets imported.
        /// </summary>
        private void CreateAppIDRegistries(RegistryImportContext importContext, RegistryImportTreeNode clsid, string classesKeyToSearch, string componentKey)
        {
            var registryImportItem = clsid.FindRegValueByName(AppIDRegistryName);
            if (registryImportItem != null && registryImportItem.Value.SafeToString().IsNotEmpty())
            {
                // HKLM\Software\Classes\AppID
                MatchAndCreateByKey(importContext, classesKeyToSearch, CombineKey(AppIDRegistryName, registryImportItem.Value.SafeToString()), componentKey);
            }
        }

        #region TypeLib based AppID
        /// <summary>
        /// Scans every AppID subkey under the mapped roots and imports those whose named AppID
        /// value equals typeLibValue, ignoring case.
        /// </summary>
        private void MatchTypeLibBasedAppIDRegistries(RegistryImportContext importContext, string classesKey, string typeLibValue, string componentKey)
        {
            foreach (var classesKeyToSearch in ClassesLocationsToSearchByKey[classesKey])
            {
                var appIDRegistryKey = CombineKey(classesKeyToSearch, AppIDRegistryName);
                var appIDNode = importContext.FindNode(appIDRegistryKey);
                if (appIDNode != null)
                {
                    foreach (var appIdSubNode in appIDNode.Children)
                    {
                        if (!importContext.IsImported(appIdSubNode))
                        {
                            var appIdRegistryImportItem = appIdSubNode.FindRegValueByName(AppIDRegistryName);
                            if (appIdRegistryImportItem != null && typeLibValue.Equals(appIdRegistryImportItem.Value.SafeToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                CreateRegistryRowsForNode(importContext, appIdSubNode, componentKey);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Imports each type library under the mapped roots that has any default value in its
        /// subtree equal to comPath, ignoring case. The whole type library key is imported, not
        /// just the node that matched.
        /// </summary>
        private void MatchTypeLibsWithCOMReference(RegistryImportContext importContext, string comPath, string classesKey, string componentKey)
        {
            foreach (var ckp in ClassesLocationsToSearchByKey[classesKey])
            {
                var typeLibNodeKey = CombineKey(ckp, TypeLibSubKey);
                var typeLibNode = importContext.FindNode(typeLibNodeKey);
                if (typeLibNode != null)
                {
                    foreach (var typeLibSubRegNode in typeLibNode.Children)
                    {
                        bool matchFound;
                        if (!importContext.IsImported(typeLibSubRegNode))
                        {
                            matchFound = false;
                            // The flag is OR-ed in across every visited node, so a single match
                            // anywhere in the subtree is enough.
                            typeLibSubRegNode.WalkTreeDownWithAction(node =>
                            {
                                var registryImportItem = node.FindRegValueByName(null);
                                matchFound |= registryImportItem != null && comPath.Equals(registryImportItem.Value.SafeToString(), StringComparison.OrdinalIgnoreCase);
                            });
                            if (matchFound)
                            {
                                CreateRegistryRowsForNode(importContext, typeLibSubRegNode, componentKey);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Imports classesKey-relative subKeyInClasses under every root mapped from classesKey.
        /// Roots where the key is missing or already imported are skipped.
        /// </summary>
        private void MatchAndCreateByKey(RegistryImportContext importContext, string classesKey, string subKeyInClasses, string componentKey)
        {
            foreach (var ckp in ClassesLocationsToSearchByKey[classesKey])
            {
                var key = CombineKey(ckp, subKeyInClasses);
                var classesNode = importContext.FindNode(key);
                if (classesNode != null && !importContext.IsImported(classesNode))
                {
                    CreateRegistryRowsForNode(importContext, classesNode, componentKey);
                }
            }
        }

        /// <summary>
        /// Imports each interface whose TypeLib default value equals typeLibToSearch. After each
        /// match it also imports the interfaces that forward to that interface.
        /// </summary>
        private void MatchTypeLibInterfaces(RegistryImportContext importContext, string classesKey, string typeLibToSearch, string componentKey)
        {
            foreach (var ckp in ClassesLocationsToSearchByKey[classesKey])
            {
                var interfaceNode = importContext.FindNode(CombineKey(ckp, InterfaceSubKey));
                if (interfaceNode != null)
                {
                    foreach (var intf in interfaceNode.Children)
                    {
                        if (!importContext.IsImported(intf))
                        {
                            var typeLibNode = importContext.FindNode(CombineKey(intf.Key, TypeLibSubKey));
                            // This compares the string with the raw value object, so the match is
                            // case-sensitive and only succeeds when the value is a string.
                            if (typeLibNode != null && typeLibToSearch.Equals(typeLibNode.FindRegValueByName(null)?.Value))
                            {
                                CreateRegistryRowsForNode(importContext, intf, componentKey);

                                // The forward search uses the single root where this interface was
                                // found, expanded again through the multimap.
                                MatchForwardInterfaces(importContext, ckp, intf.SubKey, componentKey);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the other CLSIDs whose TypeLib default value names this library, ignoring case.
        /// Each is imported and then fully matched as if its own server had been resolved.
        /// </summary>
        private void MatchTypeLibInOtherCLSIDS(RegistryImportContext context, string classesKey, string typeLibToSearch, string componentKey)
        {
            foreach (var ckp in ClassesLocationsToSearchByKey[classesKey])
            {
                var clsidNode = context.FindNode(CombineKey(ckp, CLSIDSubKey));
                if (clsidNode != null)
                {
                    foreach (var clsid in clsidNode.Children)
                    {
                        if (!context.IsImported(clsid))
                        {
                            var typeLibNode = context.FindNode(CombineKey(clsid.Key, TypeLibSubKey));
                            // The null check matters because Import passes in typeLib.SubKey, and
                            // calling Equals on a null string would throw.
                            if (typeLibNode != null && typeLibToSearch != null && typeLibToSearch.Equals(typeLibNode.FindRegValueByName(null)?.Value.SafeToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                CreateRegistryRowsForNode(context, clsid, componentKey);
                                // Recursive step: the CLSID found here gets its ProgIDs,
                                // interfaces and other related keys imported under the same
                                // component.
                                MatchCLSIDRegistries(context, clsid, ckp, componentKey);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Imports each interface whose Forward default value equals interfaceToSearch, matched
        /// case-sensitively by object equality.
        /// </summary>
        private void MatchForwardInterfaces(RegistryImportContext importContext, string classesKey, string interfaceToSearch, string componentKey)
        {
            foreach (var ckp in ClassesLocationsToSearchByKey[classesKey])
            {
                var interfaceNode = importContext.FindNode(CombineKey(ckp, InterfaceSubKey));
                if (interfaceNode != null)
                {
                    foreach (var intf in interfaceNode.Children)
                    {
                        if (!importContext.IsImported(intf))
                        {
                            var forwardorNode = importContext.FindNode(CombineKey(intf.Key, ForwardSubKey));
                            if (forwardorNode != null)
                            {
                                var forwardInterfaceReg = forwardorNode.FindRegValueByName(null);
                                if (forwardInterfaceReg != null && forwardInterfaceReg != null && interfaceToSearch.Equals(forwardInterfaceReg.Value))
                                {
                                    CreateRegistryRowsForNode(importContext, intf, componentKey);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reverse ProgID lookup: any classes child whose CLSID default value equals the CLSID name
        /// is imported. The matching CLSID key under the same root is then processed again.
        /// </summary>
        private void MatchProgIdWithCLSIDSubKeyRegistries(RegistryImportContext context, string clsid, string classesKey, string componentKey)
        {
            foreach (var ckp in ClassesLocationsToSearchByKey[classesKey])
            {
                var classesNode = context.FindNode(ckp);
                if (classesNode != null)
                {
                    foreach (var progIDNode in classesNode.Children)
                    {
                        if (!context.IsImported(progIDNode))
                        {
                            var clsidNode = context.FindNode(CombineKey(progIDNode.Key, CLSIDSubKey));
                            if (clsidNode != null)
                            {
                                var registryImportItem = clsidNode.FindRegValueByName(null);
                                if (registryImportItem != null && clsid.Equals(registryImportItem.Value.SafeToString(), StringComparison.OrdinalIgnoreCase))
                                {
                                    CreateRegistryRowsForNode(context, progIDNode, componentKey);
                                    // The CLSID is looked up again under ckp rather than the
                                    // original root, so a match in the other HKLM view also
                                    // processes that view's copy of the CLSID.
                                    var matchedClsidNode = context.FindNode(CombineKey(CombineKey(ckp, CLSIDSubKey), clsid));
                                    if (matchedClsidNode != null)
                                    {
                                        MatchCLSIDRegistries(context, matchedClsidNode, ckp, componentKey);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Imports interfaces whose ProxyStubClsid32 default value names this CLSID, which covers
        /// the interfaces this class serves as proxy/stub for.
        /// </summary>
        private void MatchProxyStubInterfaces(RegistryImportContext importContext, string classesKey, string clsidToSearch, string componentKey)
        {
            foreach (var ckp in ClassesLocationsToSearchByKey[classesKey])
            {
                var interfaceNode = importContext.FindNode(CombineKey(ckp, InterfaceSubKey));
                if (interfaceNode != null)
                {
                    foreach (var intf in interfaceNode.Children)
                    {
                        if (!importContext.IsImported(intf))
                        {
                            var clsidNode = importContext.FindNode(CombineKey(intf.Key, ProxyStubClsid32SubKey));
                            if (clsidNode != null)
                            {
                                var registryImportItem = clsidNode.FindRegValueByName(null);
                                if (registryImportItem != null && clsidToSearch.Equals(registryImportItem.Value.SafeToString(), StringComparison.OrdinalIgnoreCase))
                                {
                                    CreateRegistryRowsForNode(importContext, intf, componentKey);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Imports the first unimported CLSID whose TreatAs default value names the given CLSID,
        /// ignoring case.
        /// </summary>
        private void MatchTreatAsCLSIDS(RegistryImportContext context, string classesKey, string clsid, string componentKey)
        {
            var clsidNode = context.FindNode(CombineKey(classesKey, CLSIDSubKey));
            if (clsidNode != null)
            {
                foreach (var node in clsidNode.Children)
                {
                    if (!context.IsImported(node))
                    {
                        var treatAsNode = context.FindNode(CombineKey(node.Key, TreatAsSubKey));
                        // The TreatAs key is checked on its own as well, because it can already be
                        // imported while its parent CLSID is not.
                        if (treatAsNode != null && !context.IsImported(treatAsNode))
                        {
                            var registryImportItem = treatAsNode.FindRegValueByName(null);
                            if (registryImportItem != null && clsid.Equals(registryImportItem.Value.SafeToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                CreateRegistryRowsForNode(context, node, componentKey);
                                // The method returns after the first match, so at most one
                                // emulating CLSID is imported per call.
                                return;
                            }
                        }
                    }
                }
            }
        }
    }
}
