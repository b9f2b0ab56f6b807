/*
 * Imports the HKLM class registration keys that no earlier import claimed into shared components.
 * It also rewrites HKLM class keys into HKCR form when their rows are created. Import walks two
 * fixed roots and hands each unimported node to the base class, which calls back into
 * CreateComponent and AdjustRegistryKeyOnCreate for each item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Msi.Builder;

namespace SelraTix.Msi.Builder
{
    public class HKLMDefaultRegistryImportProvider : DefaultRegistryImportProvider
    {
        private static readonly IReadOnlyCollection<string> HKLMKeys = new List<string>
        {
            "HKEY_LOCAL_MACHINE\\SOFTWARE\\Classes",
            "HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\Classes"
        };

        //Currently all registry entries result in full install. In this case all HKLM keys are put into a seperate component together.
        private const string NonMappedComponentKey = "HKCR_NonMapped";

        public override void Import(RegistryImportContext importContext)
        {
            foreach (var key in HKLMKeys)
            {
                // A root that is missing from the import context, or already imported, is skipped.
                var node = importContext.FindNode(key);
                if (node != null && !importContext.IsImported(node))
                {
                    CreateRegistryRowsForNode(importContext, node, NonMappedComponentKey);
                }
            }
        }

        /// <summary>
        /// Ignores the requested component key and puts every item into one of two shared
        /// components. The x64 component is used when the build machine is 64-bit and the key lies
        /// under the HKLM software key but not under its WOW6432Node branch. The component row is
        /// created only on first use, so its KeyPath comes from the first item that reaches it, and
        /// later items reuse the row unchanged.
        /// </summary>
        protected override string CreateComponent(RegistryImportItem importItem, string componentKey, string keyPath)
        {
            var isForeignX64 = false;
            componentKey = NonMappedComponentKey;

            if (Environment.Is64BitOperatingSystem &&
                    importItem.Key.StartsWith(HKLMSoftwareKey, System.StringComparison.OrdinalIgnoreCase) &&
                   !importItem.Key.StartsWith(HKLMWOW6432Key, System.StringComparison.OrdinalIgnoreCase))
            {
                componentKey = "HKCR_NonMapped_x64_C";
                isForeignX64 = true;
            }

            var database = MsiDatabaseManager.GetDatabase();
            var component = database.FindTable("Component")?.FindRows().Where("Component", componentKey).GetSingleResult();
            if (component == null)
            {
                // Create a new HKLM registry component
                component = MsiDatabaseUtils.InsertNewComponent(componentKey, 0, null);

                //Set KeyPath and Attributes of component
                component["KeyPath"].Value = keyPath;

                // The x64 component gets the 64-bit flag added to the registry key-path attribute.
                var attributes = MsiDatabaseConstants.RegistryKeyPathAttribute;
                if (isForeignX64)
                    attributes += MsiDatabaseConstants.RegistryX64Attribute;

                component["Attributes"].Value = attributes;
            }

            return componentKey;
        }

        /// <summary>
        /// Changes only HKLM keys. Class keys are first moved to their HKCR equivalents. Then, on a
        /// 64-bit build machine, every \WOW6432Node segment is removed, ignoring case, whether or
        /// not the key was remapped.
        /// </summary>
        protected override string AdjustRegistryKeyOnCreate(string registryKey)
        {
            if (registryKey.StartsWith(HKLMKey, System.StringComparison.OrdinalIgnoreCase))
            {
                // All keys that start with HKLM\Software\Classes are mapped to HKCR\
                if (registryKey.StartsWith(HKLMClassesKey, System.StringComparison.OrdinalIgnoreCase))
                {
                    registryKey = System.Text.RegularExpressions.Regex.Replace(registryKey, HKLMClassesKeyPattern, HKCRKey, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else if (registryKey.StartsWith(HKLMWOW64ClassesKey, System.StringComparison.OrdinalIgnoreCase))
                {
                    registryKey = System.Text.RegularExpressions.Regex.Replace(registryKey, HKLMWOW64ClassesKeyPattern, HKCRWOW64Key, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }

                // Replace all occurrences of WOW6432Node with a blank if we are in a 64-bit OS
                if (Environment.Is64BitOperatingSystem && System.Text.RegularExpressions.Regex.IsMatch(registryKey, WOW6432NodeSubKey, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    registryKey = System.Text.RegularExpressions.Regex.Replace(registryKey, @"\\WOW6432Node", string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
            }

            return registryKey;
        }
    }
}
