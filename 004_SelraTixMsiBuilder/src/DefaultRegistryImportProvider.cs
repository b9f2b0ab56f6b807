/*
 * Turns a tree of captured registry keys into rows of the MSI Registry table, and binds each row
 * to a component that is created when needed. Import walks the tree from the context's root node.
 * Each node that is not yet imported, and whose key begins with a root that RegRootToMsiRegRoot
 * maps, has its items turned into rows, and the context marks both the items and the node, so
 * later passes skip them. For each item, the key is first rewritten: HKLM classes keys move under
 * HKCR, and WOW6432Node is dropped on a 64-bit OS. The key is then split into the MSI root and the
 * subkey, and the value gets a prefix that marks its type.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
    public class DefaultRegistryImportProvider : AbstractRegistryImportProvider
    {
        /// <summary>
        /// These prefixes follow the MSI Registry value syntax: #% marks an expandable string, # a
        /// DWORD and #x hex binary.
        /// </summary>
        protected const string ExpandableStringPrefix = "#%";

        protected const string DWordPrefifx = "#";

        protected const string BinaryPrefix = "#x";

        protected const string EmptyRegistryName = "+";

        protected const string WOW6432NodeSubKey = "WOW6432Node";

        /// <summary>
        /// Used for HKLM\SOFTWARE keys outside WOW6432Node on a 64-bit OS, which gives those keys a
        /// separate 64-bit component.
        /// </summary>
        protected const string X64ComponentSuffix = "_x64_C";

        protected const string HKLMKey = "HKEY_LOCAL_MACHINE";

        protected const string HKCRKey = "HKEY_CLASSES_ROOT";

        protected const string HKCRWOW64Key = "HKEY_CLASSES_ROOT\\WOW6432Node";

        protected const string HKLMSoftwareKey = HKLMKey + "\\SOFTWARE";

        protected const string HKLMWOW6432Key = HKLMSoftwareKey + "\\WOW6432Node";

        protected const string HKLMClassesKey = HKLMSoftwareKey + "\\Classes";

        protected const string HKLMWOW64ClassesKey = HKLMWOW6432Key + "\\Classes";

        /// <summary>
        /// These are regex patterns in which \\ matches one literal backslash;
        /// AdjustRegistryKeyOnCreate applies them with IgnoreCase.
        /// </summary>
        protected const string HKLMClassesKeyPattern = @"HKEY_LOCAL_MACHINE\\SOFTWARE\\Classes";

        protected const string HKLMWOW64ClassesKeyPattern = @"HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\Classes";

        public override void Import(RegistryImportContext importContext)
        {
            CreateRegistryRowsForNode(importContext, importContext.RootNode);
        }

        /// <summary>
        /// Runs the base transformation first, then prepends the type marker. QWord gets the same
        /// #x prefix as Binary. A null value yields the prefix alone, so a null DWord becomes "#".
        /// Other types pass through unchanged.
        /// </summary>
        protected override object TransformValue(RegistryImportContext context, string key, RegistryType type, object value, bool format = true)
        {
            value = base.TransformValue(context, key, type, value);

            if (type == RegistryType.ExpandString)
            {
                value = ExpandableStringPrefix + value?.ToString();
            }
            else if (type == RegistryType.DWord)
            {
                value = DWordPrefifx + value?.ToString();
            }
            else if (type == RegistryType.Binary)
            {
                value = BinaryPrefix + value?.ToString();
            }
            else if (type == RegistryType.QWord)
            {
                value = BinaryPrefix + value?.ToString();
            }

            return value;
        }

        /// <summary>
        /// Applies the action to importNode and its descendants. A node whose key has no separator
        /// is a bare root, so rootKey equals node.Key; it is skipped and not marked imported.
        /// </summary>
        protected void CreateRegistryRowsForNode(RegistryImportContext importContext, RegistryImportTreeNode importNode, string selectedComponentKey = null)
        {
            importNode.WalkTreeDownWithAction((node) =>
            {
                if (importContext.IsImported(node))
                {
                    return;
                }

                var rootKey = node.Key.Split(Path.DirectorySeparatorChar).FirstOrDefault();

                if (rootKey != node.Key && MsiDatabaseConstants.RegRootToMsiRegRoot[rootKey.ToUpper()] != null) 
                {
                    // Nodes without items are still marked imported, so a later walk skips them
                    // too.
                    if (node.Items.IsNotEmpty())
                    {
                        var registryTable = MsiDatabaseUtils.FindOrInitPredefinedTable(MsiTable.Registry.ToString());
                        registryTable.AddRows(CreateRegistry(importContext, node.Items, selectedComponentKey));
                    }

                    importContext.MarkImported(node);
                }
            });
        }

        /// <summary>
        /// Builds one row for each item not yet imported and marks each one. The rows are returned
        /// rather than added, so the caller adds them all with one AddRows call.
        /// </summary>
        private System.Collections.Generic.IEnumerable<MsiDataRow> CreateRegistry(RegistryImportContext context,
                                                                                    System.Collections.Generic.IEnumerable<RegistryImportItem> registryImportItems,
                                                                                    string selectedComponentKey)
        {
            var registryRows = new System.Collections.Generic.List<MsiDataRow>();

            foreach (var registryImportItem in registryImportItems)
            {
                if (context.IsImported(registryImportItem))
                {
                    continue;
                }

                var registryTable = MsiDatabaseUtils.FindOrInitPredefinedTable(MsiTable.Registry.ToString());
                string adjustedRegistryKey = AdjustRegistryKeyOnCreate(registryImportItem.Key);
                
                var rootKey = adjustedRegistryKey.Split(Path.DirectorySeparatorChar).FirstOrDefault();

                var msiRootKey = MsiDatabaseConstants.RegRootToMsiRegRoot[rootKey.ToUpper()];

                // A key with nothing after its root and separator, such as "HKEY_CURRENT_USER" (17
                // characters, against 18 for the root plus separator), produces no row and is not
                // marked imported.
                if (adjustedRegistryKey.Length <= (rootKey + Path.DirectorySeparatorChar).Length)
                {
                    continue;
                }

                // For example, HKEY_LOCAL_MACHINE\SOFTWARE\Foo gives root HKEY_LOCAL_MACHINE,
                // mapped through RegRootToMsiRegRoot, and subkey SOFTWARE\Foo.
                var regKey = adjustedRegistryKey.Substring((rootKey + Path.DirectorySeparatorChar).Length);
                // The new primary key also goes to CreateComponent. If that call creates the
                // component, this registry row becomes its KeyPath.
                var registryRk = GenerateRegistryPk(context);
                var component = CreateComponent(registryImportItem, selectedComponentKey, registryRk);
                
                MsiDataRow registryRow = registryTable.CreateRow();
                
                registryRow[WellknownDbFields.Registry].Value = registryRk;
                registryRow[WellknownDbFields.Root].Value = msiRootKey;
                registryRow[WellknownDbFields.Key].Value = FormatValue(context, regKey);
                registryRow[WellknownDbFields.Name].Value = FormatValue(context, registryImportItem.Name);
                // TransformValue receives the original item key, not the adjusted one.
                registryRow[WellknownDbFields.Value].Value = TransformValue(context, registryImportItem.Key, registryImportItem.Type, registryImportItem.Value);
                registryRow["Component_"].Value = component;

                registryRows.Add(registryRow);

                context.MarkImported(registryImportItem);
            }

            return registryRows;
        }

        /// <summary>
        /// Returns the component name and inserts a Component row if none exists. A non-empty
        /// componetKey is used as given. Otherwise the name is the RegComponentNames entry for the
        /// root plus "_C", or plus "_x64_C" for 64-bit HKLM\SOFTWARE keys.
        /// </summary>
        protected virtual string CreateComponent(RegistryImportItem importItem, string componetKey, string keyPath)
        {
            var is64BitOnly = false;

            if (componetKey.IsEmpty())
            {
                var rootKey = importItem.Key.Split(Path.DirectorySeparatorChar).FirstOrDefault();
                
                componetKey = MsiDatabaseConstants.RegComponentNames[rootKey.ToUpper()] + "_C";
                
                // The check uses the unadjusted item key, so HKLM\SOFTWARE\WOW6432Node keys keep
                // the plain _C component. Environment.Is64BitOperatingSystem describes the machine
                // running the builder.
                if (Environment.Is64BitOperatingSystem && importItem.Key.StartsWith(HKLMSoftwareKey, StringComparison.OrdinalIgnoreCase) &&
                    !importItem.Key.StartsWith(HKLMWOW6432Key, StringComparison.OrdinalIgnoreCase))
                {
                    componetKey = MsiDatabaseConstants.RegComponentNames[rootKey.ToUpper()] + X64ComponentSuffix;
                    is64BitOnly = true;
                }
            }

            // If no Component table exists yet, the null-conditional yields null and the component
            // is inserted.
            var component = MsiDatabaseManager.GetDatabase().FindTable(MsiTable.Component.ToString())?
                                                .FindRows()
                                                .Where("Component", componetKey)
                                                .GetSingleResult();

            if (component == null)
            {
                var componentRow = MsiDatabaseUtils.InsertNewComponent(componetKey);
                componentRow[WellknownDbFields.KeyPath].Value = keyPath;

                // The attribute flags are combined by addition, so the 64-bit flag is added on top
                // of the registry key-path flag.
                var compAttributes = MsiDatabaseConstants.RegistryKeyPathAttribute;

                if (is64BitOnly)
                {
                    compAttributes += MsiDatabaseConstants.RegistryX64Attribute;
                }

                componentRow[WellknownDbFields.Attributes].Value = compAttributes; 
            }
            
            return componetKey;
        }

        /// <summary>
        /// This is virtual so derived providers can supply their own primary keys; the default asks
        /// the context for a new one.
        /// </summary>
        protected virtual string GenerateRegistryPk(RegistryImportContext importContext)
        {
            return importContext.GenerateNewRegistryKey();
        }

        /// <summary>
        /// Adjust registry key should be overridden in derived classes if some corrections needs to be applied before MsiDataRow creation.
        /// </summary>
        /// <param name="registryKey">Key to be adjusted</param>
        /// <returns>Adjusted registry key in string format</returns>
        protected virtual string AdjustRegistryKeyOnCreate(string registryKey)
        {
            // Rules for certain registry path.
            // If we are trying to create key in HKLM\SOFTWARE\Classes then modify it to be created into HKCR. 
			// Because HKCR is mapped to HKLM\SOFTWARE\Classes it is the same registry key.
			// Same is for HKLM\SOFTWARE\WOW6432Node\Classes.
            if (registryKey.StartsWith(HKLMKey, StringComparison.OrdinalIgnoreCase))
            {
                if (registryKey.StartsWith(HKLMClassesKey, StringComparison.OrdinalIgnoreCase))
                {
                    // For example, HKEY_LOCAL_MACHINE\SOFTWARE\Classes\.txt becomes
                    // HKEY_CLASSES_ROOT\.txt.
                    return Regex.Replace(registryKey, HKLMClassesKeyPattern, HKCRKey, RegexOptions.IgnoreCase);
                }
                else if (registryKey.StartsWith(HKLMWOW64ClassesKey, StringComparison.OrdinalIgnoreCase))
                {
                    return Regex.Replace(registryKey, HKLMWOW64ClassesKeyPattern, HKCRWOW64Key, RegexOptions.IgnoreCase);
                }
                // Remove WOW6432Node sub key from registry path. (Only for 64-bit OS)
                else if (Environment.Is64BitOperatingSystem && Regex.IsMatch(registryKey, WOW6432NodeSubKey, RegexOptions.IgnoreCase))
                {
                    // This runs only for HKLM keys that neither classes rule matched. It removes
                    // every \WOW6432Node segment, so HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Foo
                    // becomes HKEY_LOCAL_MACHINE\SOFTWARE\Foo.
                    registryKey = Regex.Replace(registryKey, @"\\WOW6432Node", string.Empty, RegexOptions.IgnoreCase);
                }
            }

            return registryKey;
        }

    }
}
