/*
 * Runs a fixed chain of registry import providers over one RegistryImportContext built from the
 * import items, then adjusts Component attributes in the MSI database. Providers run in list order
 * against the same context, so the specialised providers see the items before the two default
 * providers at the end. After all providers finish on a 64-bit OS, the components that own class
 * and interface registration rows get the x64 registry attribute.
 */
using System;
using System.Collections.Generic;
using SelraTix.Database;
using SelraTix.Commons;
using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
    public class RegistryImportService : IRegistryImportService
    {
        /// <summary>
        /// List order is run order, and all providers share one context with its import marks and
        /// key generator.
        /// </summary>
        private readonly IEnumerable<IRegistryImportProvider> _registryImportProviders = new List<IRegistryImportProvider>
        {
            new CLSIDRegistryImportProvider(),
            new FileExtensionRegistryImportProvider(),
            new EnvironmentRegistryImportProvider(),
            new ServicesRegistryImportProvider(),
            new ODBCDataSourceRegistryImportProvider(),
            new ODBCDriverRegistryImportProvider(),
            new HKLMDefaultRegistryImportProvider(),
            new DefaultRegistryImportProvider()
        };

        public void Import(IEnumerable<RegistryImportItem> importItems)
        {
            var context = new RegistryImportContext(importItems);
            _registryImportProviders.ForEach(x => x.Import(context));
            UpdateHKCUX64InterfaceAttributes();
        }

        /// <summary>
        /// Scans Registry rows with Root 0, the MSI value for HKEY_CLASSES_ROOT, whose key starts
        /// with Interface\ or CLSID\ in any case, and flags each owning component with
        /// RegistryX64Attribute. Rows without a component, components not found in the table and
        /// the component HKCR_NonMapped are left alone. Nothing happens on a 32-bit OS or when
        /// either table is missing.
        /// </summary>
        private void UpdateHKCUX64InterfaceAttributes()
        {
            if (Environment.Is64BitOperatingSystem)
            {
                var registryTable = MsiDatabaseManager.GetDatabase().FindTable(Tables.Registry);
                var componentTable = MsiDatabaseManager.GetDatabase().FindTable(Tables.Component);
                if (registryTable != null && componentTable != null)
                {
                    try
                    {
                        // The component view stays open for the whole scan and is closed in the
                        // finally block even when a lookup or update throws.
                        componentTable.OpenView();
                        foreach (var row in registryTable.Rows)
                        {
                            if (row["Root"].Value != null && row["Root"].Value.ToInt() == 0)
                            {
                                if (row["Key"].ValueAsString().StartsWith("Interface\\", StringComparison.OrdinalIgnoreCase)
                                    || row["Key"].ValueAsString().StartsWith("CLSID\\", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (row["Component_"].Value.IsNotEmpty())
                                    {
                                        var componentKey = row["Component_"].Value;
                                        var componentRow = componentTable.FindRows().Where("Component", componentKey).GetSingleResult();
                                        if (componentRow != null && !componentKey.Equals("HKCR_NonMapped"))
                                        {
                                            var attributes = componentRow["Attributes"].Value.ToInt();
                                            // The flag is added only when its bit is not already
                                            // set, so the flag is never added twice.
                                            if ((attributes & MsiDatabaseConstants.RegistryX64Attribute) == 0)
                                            {
                                                componentRow["Attributes"].Value = attributes + MsiDatabaseConstants.RegistryX64Attribute;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        componentTable.CloseView();
                    }
                }
            }
        }
    }
}
