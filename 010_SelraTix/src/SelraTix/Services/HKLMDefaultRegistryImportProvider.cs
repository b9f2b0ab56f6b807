/*
 * Imports the machine-wide class registration trees under HKEY_LOCAL_MACHINE\SOFTWARE\Classes and
 * its WOW6432Node counterpart, building on DefaultRegistryImportProvider. Import passes each tree
 * that exists and is not yet imported to the inherited CreateRegistryRowsForNode. The overrides
 * here decide which shared component owns each row and how the key is rewritten before the row is
 * created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SelraTix.Database;
using SelraTix.Shared;

namespace SelraTix.Services
{

    public class HKLMDefaultRegistryImportProvider : DefaultRegistryImportProvider
    {
        /// <summary>
        /// Component that owns the imported class entries, unless a 64-bit entry needs its own.
        /// </summary>
        private const string NonMappedComponentKey = @"HKCR_NonMapped";

        private static readonly IReadOnlyCollection<string> HKLMKeys = new List<string>()
        {
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes",
            @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Classes"
        };

        /// <summary>
        /// Trees missing from the context, or already marked as imported, are skipped.
        /// </summary>
        public override void Import(RegistryImportContext importContext)
        {
            foreach (var keyPath in HKLMKeys)
            {
                var rootNode = importContext.FindNode(keyPath);
                if(rootNode != null)
                {
                    if (!importContext.IsImported(rootNode))
                    {
                        CreateRegistryRowsForNode(importContext, rootNode, NonMappedComponentKey);
                    }
                }
            }
        }

        /// <summary>
        /// Ignores the componentKey argument. On a 64-bit OS, keys under the HKLM software key but
        /// outside its WOW6432Node branch go to HKCR_NonMapped_x64_C; all other keys go to
        /// HKCR_NonMapped.
        /// </summary>
        protected override string CreateComponent(RegistryImportItem importItem, string componentKey, string keyPath)
        {
            var isx64 = false;
            //NOTE: HKLM child keys are always placed into the HKCR_NonMapped component, regardless of the key passed in.
            componentKey = NonMappedComponentKey;
            if (Environment.Is64BitOperatingSystem)
            {
                if (importItem.Key.StartsWith(HKLMSoftwareKey, StringComparison.OrdinalIgnoreCase))
                {
                    if (!importItem.Key.StartsWith(HKLMWOW6432Key, StringComparison.OrdinalIgnoreCase))
                    {
                        componentKey = @"HKCR_NonMapped_x64_C";
                        isx64 = true;
                    }
                }
            }
            var componentTable = MsiDatabaseManager.GetDatabase().FindTable("Component");
            var searchComponent = componentTable?.FindRows().Where("Component", componentKey).GetSingleResult();
            // Each shared component is created once and later calls reuse it, so its KeyPath stays
            // the keyPath given on the first call for that component.
            if(searchComponent == null)
            {
                var componentRow = MsiDatabaseUtils.InsertNewComponent(componentKey, 0, null);
                componentRow["KeyPath"].Value = keyPath;
                // Marks the key path as a registry entry, and the 64-bit flag is added only for
                // the x64 component. The two flags are distinct bits, so adding them gives the
                // same result as combining them.
                var attrValue = (int)MsiComponentAttributesFlags.msidbComponentAttributesRegistryKeyPath;
                if (isx64)
                {
                    attrValue += (int)MsiComponentAttributesFlags.msidbComponentAttributes64bit;
                }
                componentRow["Attributes"].Value = attrValue;
            }
            return componentKey;
        }

        /// <summary>
        /// Keys outside HKLM come back unchanged. Class keys under HKLM are rewritten to the
        /// matching HKCR form using the base class patterns. On a 64-bit OS, every \WOW6432Node
        /// segment is then removed, so a key ending in \WOW6432Node\CLSID ends in \CLSID.
        /// </summary>
        protected override string AdjustRegistryKeyOnCreate(string registryKey)
        {
            if (registryKey.StartsWith(HKLMKey, StringComparison.OrdinalIgnoreCase))
            {
                if (registryKey.StartsWith(HKLMClassesKey, StringComparison.OrdinalIgnoreCase))
                {
                    registryKey = Regex.Replace(registryKey, HKLMClassesKeyPattern, HKCRKey, RegexOptions.IgnoreCase);
                }
                else if (registryKey.StartsWith(HKLMWOW64ClassesKey, StringComparison.OrdinalIgnoreCase))
                {
                    registryKey = Regex.Replace(registryKey, HKLMWOW64ClassesKeyPattern, HKCRWOW64Key, RegexOptions.IgnoreCase);
                }
                if (Environment.Is64BitOperatingSystem)
                {
                    if (Regex.IsMatch(registryKey, WOW6432NodeSubKey, RegexOptions.IgnoreCase))
                    {
                        registryKey = Regex.Replace(registryKey, @"\\WOW6432Node", string.Empty, RegexOptions.IgnoreCase);
                    }
                }
            }
            return registryKey;
        }
    }
}
