/*
 * Converts nodes of the imported registry tree into rows of the MSI Registry table, creating
 * per-root default components when no component is given. CreateRegistryRowsForNode walks a
 * subtree, and CreateRegistry builds one row per value. Each row's key is rewritten to its HKCR or
 * non-WOW form, its value is prefixed with MSI type markers, and its component is chosen or
 * created. Imported nodes and items are marked on the shared context, which lets subclasses claim
 * keys first.
 */
using SelraTix.Commons;
using SelraTix.Database;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SelraTix.Services
{
    public class DefaultRegistryImportProvider : AbstractRegistryImportProvider
    {
        #region Constants

        /// <summary>
        /// Registry table value prefixes: #% for an expandable string, # for an integer, and #x for
        /// hex binary data.
        /// </summary>
        protected const string ExpandableStringPrefix = "#%";
        protected const string DWordPrefifx = "#";
        protected const string BinaryPrefix = "#x";
        protected const string EmptyRegistryName = "+";
        protected const string WOW6432NodeSubKey = "WOW6432Node";
        /// <summary>
        /// Suffix of the default component for native 64-bit HKLM\SOFTWARE values. Other roots use
        /// the _C suffix.
        /// </summary>
        protected const string X64ComponentSuffix = "_x64_C";

        protected const string HKLMKey = @"HKEY_LOCAL_MACHINE";
        protected const string HKCRKey = @"HKEY_CLASSES_ROOT";
        protected const string HKCRWOW64Key = HKCRKey + @"\" + WOW6432NodeSubKey;
        protected const string HKLMSoftwareKey = HKLMKey + @"\SOFTWARE";
        protected const string HKLMWOW6432Key = HKLMSoftwareKey + @"\WOW6432Node";
        protected const string HKLMClassesKey = HKLMSoftwareKey + @"\Classes";
        protected const string HKLMWOW64ClassesKey = HKLMWOW6432Key + @"\Classes";
        /// <summary>
        /// Regex forms of the classes keys, with doubled backslashes so they match literal
        /// backslashes.
        /// </summary>
        protected const string HKLMClassesKeyPattern = @"HKEY_LOCAL_MACHINE\\SOFTWARE\\Classes";
        protected const string HKLMWOW64ClassesKeyPattern = @"HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\Classes";

        #endregion

        /// <summary>
        /// With no component given, every value is sent to the default component for its root.
        /// </summary>
        public override void Import(RegistryImportContext importContext)
        {
            CreateRegistryRowsForNode(importContext, importContext.RootNode);
        }

        /// <summary>
        /// Adds the MSI type prefix after the base transform. For example, a DWord that the base
        /// turns into 5 becomes #5, while QWord values get the same #x prefix as Binary. Other
        /// kinds pass through unchanged.
        /// </summary>
        protected override object TransformValue(RegistryImportContext context, string key, RegistryValueKind? type, object value, bool format = true)
        {
            value = base.TransformValue(context, key, type, value);
            switch (type)
            {
                case RegistryValueKind.ExpandString:
                    value = $"{ExpandableStringPrefix}{value}";
                    break;
                case RegistryValueKind.DWord:
                    value = $"{DWordPrefifx}{value}";
                    break;
                case RegistryValueKind.Binary:
                    value = $"{BinaryPrefix}{value}";
                    break;
                case RegistryValueKind.QWord:
                    value = $"{BinaryPrefix}{value}";
                    break;
                default: 
                    break;
            }

            return value;
        }

        protected void CreateRegistryRowsForNode(RegistryImportContext importContext, RegistryImportTreeNode importNode, string selectedComponentKey = null)
        {
            importNode.WalkTreeDownWithAction(node =>
            {
                if (importContext.IsImported(node))
                {
                    return;
                }
                // The root is the first path segment, as in HKEY_CLASSES_ROOT. A node whose key is
                // only the root is neither written nor marked imported, so it gets walked again on
                // a later call.
                var rootKey = node.Key.Split(Path.DirectorySeparatorChar).FirstOrDefault();
                if (rootKey != node.Key && MsiDatabaseConstants.RegRootToMsiRegRoot[rootKey.ToUpper()] != null)
                {
                    if (node.Items.IsNotEmpty())
                    {
                        MsiDatabaseUtils.FindOrInitPredefinedTable(MsiTableConstants.Registry).AddRows(CreateRegistry(importContext, node.Items, selectedComponentKey));
                    }
                    // The node is marked imported even when it has no values, which stops the
                    // subclass matching helpers from claiming it afterwards.
                    importContext.MarkImported(node);
                }
            });
        }

        /// <summary>
        /// Builds one row per value not yet imported and marks each one. Values whose key has no
        /// part below the root are skipped.
        /// </summary>
        private IEnumerable<MsiDataRow> CreateRegistry(RegistryImportContext context, IEnumerable<RegistryImportItem> registryImportItems, string selectedComponentKey)
        {
            var registryRows = new List<MsiDataRow>();
            foreach (var registryImportItem in registryImportItems)
            {
                if (!context.IsImported(registryImportItem))
                {
                    MsiDataTable table = MsiDatabaseUtils.FindOrInitPredefinedTable(MsiTableConstants.Registry);
                    // The key is adjusted before the root is split off, so an
                    // HKLM\SOFTWARE\Classes value is written with root HKCR.
                    var registryKey = AdjustRegistryKeyOnCreate(registryImportItem.Key);
                    var rootKey = registryKey.Split(Path.DirectorySeparatorChar).FirstOrDefault();
                    var regRoot = MsiDatabaseConstants.RegRootToMsiRegRoot[rootKey.ToUpper()];
                    // Requires a non-empty subkey. For example, HKEY_CLASSES_ROOT\CLSID has a root
                    // of 17 characters plus one separator, so the check is 23 > 18 and the subkey
                    // is CLSID.
                    if (registryKey.Length > rootKey.Length + Path.DirectorySeparatorChar.ToString().Length)
                    {
                        var subKey = registryKey.Substring(rootKey.Length + Path.DirectorySeparatorChar.ToString().Length);
                        // The new primary key is also passed as the key path of the component, in
                        // case this row ends up creating it.
                        var registryPk = GenerateRegistryPk(context);
                        var component = CreateComponent(registryImportItem, selectedComponentKey, registryPk);
                        MsiDataRow row = table.CreateRow();
                        row[MsiTableConstants.Registry_Column_Registry].Value = registryPk;
                        row[MsiTableConstants.Registry_Column_Root].Value = regRoot;
                        row[MsiTableConstants.Registry_Column_Key].Value = FormatValue(context, subKey);
                        row[MsiTableConstants.Registry_Column_Name].Value = FormatValue(context, registryImportItem.Name);
                        row[MsiTableConstants.Registry_Column_Value].Value = TransformValue(context, registryImportItem.Key, registryImportItem.Type, registryImportItem.Value);
                        row[MsiTableConstants.Registry_Column_Component_].Value = component;
                        registryRows.Add(row);
                        context.MarkImported(registryImportItem);
                    }
                }
            }
            return registryRows;
        }

        /// <summary>
        /// With no component key, it picks the per-root default component, and uses the _x64_C
        /// variant with the 64-bit attribute for native HKLM\SOFTWARE keys on a 64-bit OS. A
        /// component is created only if no row with that name exists yet, with this registry row as
        /// its key path.
        /// </summary>
        protected virtual string CreateComponent(RegistryImportItem importItem, string componetKey, string keyPath)
        {
            var x64 = false;
            if (componetKey.IsEmpty())
            {
                var rootKey = importItem.Key.Split(Path.DirectorySeparatorChar).FirstOrDefault();
                componetKey = MsiDatabaseConstants.RegComponentNames[rootKey.ToUpper()] + "_C";
                // Reads the unadjusted item key, so values under WOW6432Node go to the plain _C
                // component even after their key has been stripped.
                if (Environment.Is64BitOperatingSystem && importItem.Key.StartsWith(HKLMSoftwareKey, StringComparison.OrdinalIgnoreCase) && 
                    !importItem.Key.StartsWith(HKLMWOW6432Key, StringComparison.OrdinalIgnoreCase))
                {
                    componetKey = MsiDatabaseConstants.RegComponentNames[rootKey.ToUpper()] + X64ComponentSuffix;
                    x64 = true;
                }
            }
            var table = MsiDatabaseManager.GetDatabase().FindTable(MsiTableConstants.Component);
            var componentRow = table?.FindRows().Where(MsiTableConstants.Component, componetKey).GetSingleResult();
            // An existing component keeps its original key path and attributes, so later rows only
            // refer to it.
            if (componentRow == null)
            {
                var newComponent = MsiDatabaseUtils.InsertNewComponent(componetKey);
                newComponent[MsiTableConstants.Component_Column_KeyPath].Value = keyPath;
                int attribute = (int)ComponentAttributes.ComponentRegistryKeyPath;
                if(x64)
                {
                    attribute += (int)ComponentAttributes.Component_64bit;
                }
                newComponent[MsiTableConstants.Component_Column_Attributes].Value = attribute;
            }
            return componetKey;
        }

        protected virtual string GenerateRegistryPk(RegistryImportContext importContext)
        {
            return importContext.GenerateNewRegistryKey();
        }

        /// <summary>
        /// Rewrites HKLM classes keys to HKEY_CLASSES_ROOT, and on a 64-bit OS removes WOW6432Node
        /// from other HKLM keys. Keys not under HKLM are returned as they are.
        /// </summary>
        protected virtual string AdjustRegistryKeyOnCreate(string registryKey)
        {
            if (registryKey.StartsWith(HKLMKey, StringComparison.OrdinalIgnoreCase))
            {
                // The two classes checks come before the WOW6432Node strip. Otherwise a WOW64
                // classes key would lose WOW6432Node and be treated like a native SOFTWARE key.
                if (registryKey.StartsWith(HKLMClassesKey, StringComparison.OrdinalIgnoreCase))
                {
                    return Regex.Replace(registryKey, HKLMClassesKeyPattern, HKCRKey, RegexOptions.IgnoreCase);
                }
                else if (registryKey.StartsWith(HKLMWOW64ClassesKey, StringComparison.OrdinalIgnoreCase))
                {
                    return Regex.Replace(registryKey, HKLMWOW64ClassesKeyPattern, HKCRWOW64Key, RegexOptions.IgnoreCase);
                }
                else if (Environment.Is64BitOperatingSystem && Regex.IsMatch(registryKey, WOW6432NodeSubKey, RegexOptions.IgnoreCase))
                {
                    // For example, HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Foo becomes
                    // HKEY_LOCAL_MACHINE\SOFTWARE\Foo.
                    registryKey = Regex.Replace(registryKey, @"\\" + WOW6432NodeSubKey, string.Empty, RegexOptions.IgnoreCase); 
                }
            }
            return registryKey;
        }
    }
}
