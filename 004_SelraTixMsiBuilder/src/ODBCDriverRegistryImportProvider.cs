/*
 * Turns registry items under the machine and WOW6432Node "ODBC Drivers" keys into ODBCDriver and
 * ODBCAttribute rows. For each driver name, the matching key under ODBCINST.INI gives the Driver
 * and Setup file paths. Those paths are expanded and matched to File rows already in the package,
 * and rows are created only when both files are found. Each driver gets a new component in the
 * driver file's directory, with attributes worked out by walking the directory tree upward. The
 * driver file's and setup file's File rows then have their names cut to the long part. Every
 * driver item is marked imported whether or not rows were created.
 */
using System;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;

namespace SelraTix.Msi.Builder
{
    class ODBCDriverRegistryImportProvider : AbstractRegistryImportProvider
    {
        /// <summary>
        /// Removing "\ODBC Drivers" from these keys gives the ODBCINST.INI key, under which each
        /// driver has its own key named after the driver.
        /// </summary>
        const string HKLMODBCDriversKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\ODBC\ODBCINST.INI\ODBC Drivers";
        const string HKLMWOW64ODBCDriversKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\ODBC\ODBCINST.INI\ODBC Drivers";
        const string DriverRegValue = "Driver";
        const string SetupRegValue = "Setup";

        public override void Import(RegistryImportContext importContext)
        {
            RegistryImportTreeNode hklmODBCDriversNode = importContext.FindNode(HKLMODBCDriversKey);
            RegistryImportTreeNode hklmwow64ODBCDriversNode = importContext.FindNode(HKLMWOW64ODBCDriversKey);

            if (hklmODBCDriversNode != null && hklmODBCDriversNode.Items.IsNotEmpty())
            {
                foreach (RegistryImportItem odbcDriverRegItem in hklmODBCDriversNode.Items)
                {
                    // Only entries under the native machine key can be marked 64-bit, and only
                    // when the build machine runs a 64-bit OS; WOW6432Node entries never are.
                    if (Environment.Is64BitOperatingSystem)
                    {
                        CreateODBCDriverRows(importContext, odbcDriverRegItem, HKLMODBCDriversKey, true);
                    }
                    else
                    {
                        CreateODBCDriverRows(importContext, odbcDriverRegItem, HKLMODBCDriversKey);
                    }
                    importContext.MarkImported(odbcDriverRegItem);
                }
            }

            if (hklmwow64ODBCDriversNode != null && hklmwow64ODBCDriversNode.Items.IsNotEmpty())
            {
                foreach (RegistryImportItem odbcDriverRegItem in hklmwow64ODBCDriversNode.Items)
                {
                    CreateODBCDriverRows(importContext, odbcDriverRegItem, HKLMWOW64ODBCDriversKey);
                    importContext.MarkImported(odbcDriverRegItem);
                }
            }
        }

        /// <summary>
        /// Any exception inside is swallowed, so a driver whose lookup throws gets no rows, and the
        /// caller still marks its item imported.
        /// </summary>
        private void CreateODBCDriverRows(RegistryImportContext importContext, RegistryImportItem odbcDriverRegItem, string attributesKey, bool is64Bit = false)
        {
            try
            {
                var componentTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Component");
                var odbcDriverTable = MsiDatabaseUtils.FindOrInitPredefinedTable("ODBCDriver");
                var odbcAttributeTable = MsiDatabaseUtils.FindOrInitPredefinedTable("ODBCAttribute");
                var fileTable = MsiDatabaseUtils.FindOrInitPredefinedTable("File");
                string valueRegName = odbcDriverRegItem.Name;

                RegistryImportTreeNode valueRegNode = importContext.FindNode(CombineKey(attributesKey.Replace(@"\ODBC Drivers", string.Empty), valueRegName));

                if (valueRegNode != null && valueRegNode.Items.IsNotEmpty())
                {
                    RegistryImportItem driverRegItem = valueRegNode.FindRegValueByName(DriverRegValue);
                    RegistryImportItem setupRegItem = valueRegNode.FindRegValueByName(SetupRegValue);

                    // A missing Driver or Setup value reaches TransformValue as nulls. Its result
                    // is converted with SafeToString before the file lookup.
                    string driver = TransformValue(importContext, driverRegItem?.Key, driverRegItem?.Type, driverRegItem?.Value, false).SafeToString();
                    string setup = TransformValue(importContext, setupRegItem?.Key, setupRegItem?.Type, setupRegItem?.Value, false).SafeToString();
                    // Environment variables are expanded on the build machine before the path is
                    // matched to a package file key.
                    string driverFileKey = importContext.FindFileKey(Environment.ExpandEnvironmentVariables(driver));
                    string setupFileKey = importContext.FindFileKey(Environment.ExpandEnvironmentVariables(setup));

                    // Without both file keys nothing is written, and the driver key's values stay
                    // unmarked.
                    if (driverFileKey.IsNotEmpty() && setupFileKey.IsNotEmpty())
                    {
                        MsiDataRow driverFile = MsiDatabaseManager.GetDatabase().FindTable("File").FindRows().Where("File", driverFileKey).GetSingleResult();
                        MsiDataRow setupFile= MsiDatabaseManager.GetDatabase().FindTable("File").FindRows().Where("File", setupFileKey).GetSingleResult();
                        // The row key is the driver name made unique against the ODBCDriver table,
                        // with no suffix.
                        string driverRowKey = MsiDatabaseUtils.GenerateUniqueKey(odbcDriverTable, DriverRegValue, valueRegName);

                        MsiDataRow odbcDriverRow = odbcDriverTable.CreateRow();
                        odbcDriverRow[DriverRegValue].Value = driverRowKey;
                        // This creates a new component for the driver rather than reusing the
                        // driver file's own component.
                        odbcDriverRow["Component_"].Value = GetComponentKey(driverFileKey, is64Bit);
                        odbcDriverRow["Description"].Value = valueRegName;
                        odbcDriverRow["File_"].Value = driverFileKey.SafeToString();
                        odbcDriverRow["File_Setup"].Value = setupFileKey.SafeToString();
                        odbcDriverTable.AddRow(odbcDriverRow);

                        foreach (RegistryImportItem regValueItem in valueRegNode.Items)
                        {
                            MsiDataRow odbcAttrRow = odbcAttributeTable.CreateRow();
                            // Unnamed values, Driver, Setup and UsageCount get no attribute row,
                            // but every value is still marked imported.
                            if (regValueItem.Name.IsNotEmpty() && !regValueItem.Name.Equals(DriverRegValue, StringComparison.OrdinalIgnoreCase) && !regValueItem.Name.Equals(SetupRegValue, StringComparison.OrdinalIgnoreCase) && !regValueItem.Name.Equals("UsageCount", StringComparison.OrdinalIgnoreCase))
                            {
                                odbcAttrRow["Driver_"].Value = driverRowKey;
                                odbcAttrRow["Attribute"].Value = regValueItem.Name;
                                // Binary data is read as hex digits parsed in decimal. For
                                // example, bytes 01 02 give 102, while a byte such as 0A fails to
                                // parse and leaves Value unset.
                                if (regValueItem.Value.GetType().FullName.Equals("System.Byte[]"))
                                {
                                    if (long.TryParse(BitConverter.ToString((byte[])regValueItem.Value).Replace("-", string.Empty), out long longVal))
                                    {
                                        odbcAttrRow["Value"].Value = longVal;
                                    }
                                }
                                else
                                {
                                    odbcAttrRow["Value"].Value = regValueItem.Value.SafeToString();
                                }
                                odbcAttributeTable.AddRow(odbcAttrRow);
                            }

                            importContext.MarkImported(regValueItem);
                        }
                        // File names in the MSI "short|long" form keep only the long part, so
                        // "DRIVER~1.DLL|driver.dll" becomes "driver.dll".
                        if(driverFile["FileName"].ValueAsString().Contains("|")) 
                        {
                            var driverName = driverFile["FileName"].ValueAsString().Split('|')[1];
                            driverFile["FileName"].Value = driverName;
                        }

                        if (setupFile["FileName"].ValueAsString().Contains("|"))
                        {
                            var setFileName = setupFile["FileName"].ValueAsString().Split('|')[1];
                            setupFile["FileName"].Value = setFileName;
                        }

                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Follows File to its Component, then to that component's Directory, and returns the key
        /// of a new component created in that directory.
        /// </summary>
        private string GetComponentKey(string fileKey, bool is64bit = false)
        {
            string componentKey = MsiDatabaseManager.GetDatabase()
                                                    .FindTable("File")
                                                    .FindRows()
                                                    .Where("File", fileKey)
                                                    .GetSingleResult()["Component_"]
                                                    .ValueAsString();
            string directoryKey = MsiDatabaseManager.GetDatabase().FindTable("Component").FindRows().Where("Component", componentKey).GetSingleResult()["Directory_"].ValueAsString();
            return CreateNewComponent(fileKey, directoryKey, is64bit)["Component"].ValueAsString();
        }

        private MsiDataRow CreateNewComponent(string possibleComponentKey, string directoryKey, bool is64bit = false)
        {
            var componentTable = MsiDatabaseManager.GetDatabase().FindTable("Component");
            // The new key is the file key with an "_ODBCDriver_C" suffix, made unique against the
            // Component table.
            var componentRow = MsiDatabaseUtils.InsertNewComponent(MsiDatabaseUtils.GenerateUniqueKey(componentTable, "Component", possibleComponentKey, "_ODBCDriver_C"), 0);
            componentRow["Directory_"].Value = directoryKey;
            UpdateComponentAttributes(componentRow, directoryKey, is64bit);
            return componentRow;
        }

        /// <summary>
        /// Adds 0x10 for each system folder and 0x8 for each shared DLL count folder found on the
        /// way up the directory tree, plus 0x100 for 64-bit. Matches are OR-ed, so several
        /// matches set each flag only once.
        /// </summary>
        private void UpdateComponentAttributes(MsiDataRow componentRow, string directoryKey, bool is64bit = false)
        {
            int attrToAdd = 0;
            WalkDirectoryTreeUpWithAction(MsiDatabaseManager.GetDatabase().FindTable("Directory"), directoryKey, nextKey =>
            {
                if (MsiDatabaseConstants.SystemFolders.Contains(nextKey))
                {
                    attrToAdd |= (int)MsiComponentAttributes.Permanent;
                }
                if (MsiDatabaseConstants.SharedDllCountFolders.Contains(nextKey))
                {
                    attrToAdd |= (int)MsiComponentAttributes.SharedDllRefCount;
                }
            });

            if (is64bit)
            {
                // The walk never sets this flag, so adding it here has the same effect as OR.
                attrToAdd += (int)MsiComponentAttributes.Is64Bit;
            }

            // This overwrites the attributes set at insertion rather than combining with them. For
            // example, a directory under a system folder on a 64-bit entry gives 0x10 + 0x100 =
            // 272.
            componentRow["Attributes"].Value = attrToAdd;
        }
    }
}
