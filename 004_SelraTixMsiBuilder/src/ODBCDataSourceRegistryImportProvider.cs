/*
 * Turns registry items under the per-user, machine and WOW6432Node "ODBC Data Sources" keys into
 * MSI data-source records. Each named value under one of those keys becomes an ODBCDataSource row
 * built from the value's name and data. The data source's own key under ODBC.INI supplies
 * ODBCSourceAttribute rows. A newly inserted Component row takes the data-source row as its key
 * path. Handled items, and the whole attribute subtree, are marked imported in the shared context,
 * and the parent ODBC keys are marked too when they hold only an empty placeholder.
 */
using SelraTix.Commons;
using SelraTix.Database;
using System;
using System.Linq;

namespace SelraTix.Msi.Builder
{
    class ODBCDataSourceRegistryImportProvider : AbstractRegistryImportProvider
    {
        /// <summary>
        /// CreateODBCDataSourceRows strips "\ODBC Data Sources" from these keys to reach ODBC.INI,
        /// then combines that with the data source name to find the attribute key.
        /// </summary>
        private const string HKCUODBCDataSourcesKey = @"HKEY_CURRENT_USER\SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources";
        private const string HKLMODBCDataSourcesKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources";
        private const string HKLMWOW64ODBCDataSourcesKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\ODBC\ODBC.INI\ODBC Data Sources";

        public override void Import(RegistryImportContext importContext)
        {
            RegistryImportTreeNode hkcuODBCDataSourcesNode = importContext.FindNode(HKCUODBCDataSourcesKey);
            RegistryImportTreeNode hklmODBCDataSourcesNode = importContext.FindNode(HKLMODBCDataSourcesKey);
            RegistryImportTreeNode hklmWOW64ODBCDataSourcesNode = importContext.FindNode(HKLMWOW64ODBCDataSourcesKey);

            // One Component table reference serves all three branches when generating unique
            // component keys.
            var componentTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Component");
            // Each branch runs only when its key exists and has items; the parent-key cleanup
            // below is skipped otherwise.
            if (hkcuODBCDataSourcesNode != null && hkcuODBCDataSourcesNode.Items.IsNotEmpty())
            {
                foreach (RegistryImportItem odbcDataSourceRegItem in hkcuODBCDataSourcesNode.Items)
                {
                    // Items with an empty name, such as the default value, are skipped here and in
                    // the machine branches below.
                    if (odbcDataSourceRegItem.Name.IsNotEmpty())
                    {
                        string dataSourceName = odbcDataSourceRegItem.Name;
                        // The component key is derived from the data source name with an "_ODBC"
                        // suffix, made unique against the Component table.
                        string componentKey = MsiDatabaseUtils.GenerateUniqueKey(componentTable, "Component", dataSourceName, "_ODBC");
                        // The per-user branch passes 1 for the Registration column; both machine
                        // branches use the default 0.
                        string dataSourceKey = CreateODBCDataSourceRows(importContext, odbcDataSourceRegItem, componentKey, HKCUODBCDataSourcesKey, 1);
                        // The attributes given at insertion are replaced on the next line, and the
                        // key path is pointed at the data-source row key.
                        var componentRow = MsiDatabaseUtils.InsertNewComponent(componentKey, 0);
                        componentRow["Attributes"].Value = MsiDatabaseConstants.ODBCDataSourceKeyPathAttribute;
                        componentRow["KeyPath"].Value = dataSourceKey;
                        importContext.MarkImported(odbcDataSourceRegItem);
                    }
                }

                // The ODBC.INI key is checked before its ODBC parent, and both must exist in the
                // context.
                MarkImportedIfEmpty(importContext, @"HKEY_CURRENT_USER\SOFTWARE\ODBC\ODBC.INI");
                MarkImportedIfEmpty(importContext, @"HKEY_CURRENT_USER\SOFTWARE\ODBC");
            }

            if (hklmODBCDataSourcesNode != null && hklmODBCDataSourcesNode.Items.IsNotEmpty())
            {
                foreach (RegistryImportItem odbcDataSourceRegItem in hklmODBCDataSourcesNode.Items)
                {
                    if (!odbcDataSourceRegItem.Name.IsNotEmpty()) continue;
                    string dataSourceName = odbcDataSourceRegItem.Name;
                    string componentKey = MsiDatabaseUtils.GenerateUniqueKey(componentTable, "Component", dataSourceName, "_ODBC");
                    string dataSourceKey = CreateODBCDataSourceRows(importContext, odbcDataSourceRegItem, componentKey, HKLMODBCDataSourcesKey);
                    var componentRow = MsiDatabaseUtils.InsertNewComponent(componentKey, 0);
                    componentRow["Attributes"].Value = MsiDatabaseConstants.ODBCDataSourceKeyPathAttribute;
                    // On a 64-bit build machine, the machine branch replaces the constant with the
                    // fixed value 288. The WOW6432Node and per-user branches always keep the
                    // constant.
                    if (Environment.Is64BitOperatingSystem)
                    {
                        componentRow["Attributes"].Value = 288;
                    }
                    componentRow["KeyPath"].Value = dataSourceKey;
                    importContext.MarkImported(odbcDataSourceRegItem);
                }

                MarkImportedIfEmpty(importContext, @"HKEY_LOCAL_MACHINE\SOFTWARE\ODBC\ODBC.INI");
                MarkImportedIfEmpty(importContext, @"HKEY_LOCAL_MACHINE\SOFTWARE\ODBC");
            }

            if (hklmWOW64ODBCDataSourcesNode != null && hklmWOW64ODBCDataSourcesNode.Items.IsNotEmpty())
            {
                foreach (RegistryImportItem odbcDataSourceRegItem in hklmWOW64ODBCDataSourcesNode.Items)
                {
                    if (!odbcDataSourceRegItem.Name.IsNotEmpty()) continue;
                    string dataSourceName = odbcDataSourceRegItem.Name;
                    string componentKey = MsiDatabaseUtils.GenerateUniqueKey(componentTable, "Component", dataSourceName, "_ODBC");
                    string dataSourceKey = CreateODBCDataSourceRows(importContext, odbcDataSourceRegItem, componentKey, HKLMWOW64ODBCDataSourcesKey);
                    var componentRow = MsiDatabaseUtils.InsertNewComponent(componentKey, 0);
                    componentRow["Attributes"].Value = MsiDatabaseConstants.ODBCDataSourceKeyPathAttribute;
                    componentRow["KeyPath"].Value = dataSourceKey;
                    importContext.MarkImported(odbcDataSourceRegItem);
                }

                MarkImportedIfEmpty(importContext, @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\ODBC\ODBC.INI");
                MarkImportedIfEmpty(importContext, @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\ODBC");
            }
        }

        /// <summary>
        /// Returns the unique ODBCDataSource key, derived from the value name with an "_ODBC"
        /// suffix. The value's data becomes DriverDescription.
        /// </summary>
        private string CreateODBCDataSourceRows(RegistryImportContext importContext, RegistryImportItem odbcDataSourceRegItem, string componentKey, string attributesKey, int registration = 0)
        {
            var dataSourceTable = MsiDatabaseUtils.FindOrInitPredefinedTable("ODBCDataSource");
            var sourceAttrTable = MsiDatabaseUtils.FindOrInitPredefinedTable("ODBCSourceAttribute");
            string valueRegName = odbcDataSourceRegItem.Name;
            string dataSourceKey = MsiDatabaseUtils.GenerateUniqueKey(dataSourceTable, "DataSource", valueRegName, "_ODBC");

            MsiDataRow dataSourceRow = dataSourceTable.CreateRow();
            dataSourceRow["DataSource"].Value = dataSourceKey;
            dataSourceRow["Component_"].Value = componentKey;
            dataSourceRow["Description"].Value = valueRegName;
            dataSourceRow["DriverDescription"].Value = odbcDataSourceRegItem.Value;
            dataSourceRow["Registration"].Value = registration;
            dataSourceTable.AddRow(dataSourceRow);

            RegistryImportTreeNode valueRegNode = importContext.FindNode(CombineKey(attributesKey.Replace(@"\ODBC Data Sources", string.Empty), valueRegName));
            if (valueRegNode != null && valueRegNode.Items.IsNotEmpty())
            {
                foreach (RegistryImportItem regValueItem in valueRegNode.Items)
                {
                    MsiDataRow sourceAttrRow = sourceAttrTable.CreateRow();
                    // Unnamed values, Driver and LastUser get no attribute row, but every value is
                    // still marked imported below.
                    if (regValueItem.Name.IsNotEmpty() && !regValueItem.Name.Equals("Driver", StringComparison.OrdinalIgnoreCase) && !regValueItem.Name.Equals("LastUser", StringComparison.OrdinalIgnoreCase))
                    {
                        sourceAttrRow["DataSource_"].Value = dataSourceKey;
                        sourceAttrRow["Attribute"].Value = regValueItem.Name;
                        // Binary values are turned into hex digits and parsed as a decimal number.
                        // For example, bytes 01 02 give "0102" and the value 102. Bytes such as 0A
                        // give "0A", which fails to parse, so the row is added with Value unset.
                        if (regValueItem.Value.GetType().FullName.Equals("System.Byte[]"))
                        {
                            if (long.TryParse(BitConverter.ToString((byte[])regValueItem.Value).Replace("-", string.Empty), out long longVal))
                            {
                                sourceAttrRow["Value"].Value = longVal;
                            }
                        }
                        else
                        {
                            sourceAttrRow["Value"].Value = regValueItem.Value.SafeToString();
                        }
                        sourceAttrTable.AddRow(sourceAttrRow);
                    }
                    importContext.MarkImported(regValueItem);
                }

                // Every item in the data source's key and all its subkeys is marked imported,
                // including any that produced no row.
                valueRegNode.WalkTreeDownWithAction(node =>
                {
                    node.Items.ForEach(x => importContext.MarkImported(x));
                });
            }

            return dataSourceKey;
        }

        private void MarkImportedIfEmpty(RegistryImportContext importContext, string key)
        {
            RegistryImportTreeNode regNode = importContext.FindNode(key);
            // A key counts as empty when it has exactly one item and that item's value is null;
            // the whole node is then marked imported.
            if (regNode.Items.Count == 1 && regNode.Items.First().Value == null)
            {
                importContext.MarkImported(regNode);
            }
        }
    }
}
