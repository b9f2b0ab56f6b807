/*
 * Builds Execute-MSI lines for .mst transforms. The base MSI comes from the MsiFilePath of the
 * database MsiDatabaseManager has open, so a database must be open for every build method. Install
 * applies the transform to that MSI. Uninstall and repair target the product code from the
 * Property table, under a # comment line naming the MSI and transform files and the product name
 * and version.
 */
using System;
using System.IO;
using SelraTix.Database;

namespace MasterWrapper.UI.Services
{
    internal class MstExecuteInstallerCommandBuilder : IExecuteInstallerCommandBuilder
    {
        public string BuildInstallCommand(string filePath)
        {
            var msiPath = MsiDatabaseManager.GetDatabase().MsiFilePath;
            // For a database from C:\pkg\App.msi and a filePath of C:\pkg\Custom.mst, the result
            // is "Execute-MSI -Action 'Install' -Path 'App.msi' -Transform 'Custom.mst'".
            return $"Execute-MSI -Action 'Install' -Path '{Path.GetFileName(msiPath)}' -Transform '{Path.GetFileName(filePath)}'";
        }

        public string BuildUninstallCommand(string filePath)
        {
            var msiPath = Path.GetFileName(MsiDatabaseManager.GetDatabase().MsiFilePath);
            var mstPath = Path.GetFileName(MsiDatabaseManager.GetDatabase().MstFilePath);
            var propertyTable = MsiDatabaseManager.GetDatabase().FindTable("Property");
            var productCode = propertyTable?.FindRows().Where("Property", "ProductCode").GetSingleResult()?["Value"].ValueAsString();
            var productName = propertyTable?.FindRows().Where("Property", "ProductName").GetSingleResult()?["Value"].ValueAsString();
            var productVersion = propertyTable?.FindRows().Where("Property", "ProductVersion").GetSingleResult()?["Value"].ValueAsString();
            var mstFileName = Path.GetFileName(filePath);
            // The file names in this header come from the open database's MsiFilePath and
            // MstFilePath, not from filePath.
            var hashTags = $"#{msiPath}; {mstPath}; ProductName: {productName}; ProductVersion: {productVersion}";
            // No transform is passed; -Path carries only the ProductCode, which is empty when the
            // Property row is missing.
            var cmd = $"Execute-MSI -Action 'Uninstall' -Path '{productCode}'";
            return hashTags + Environment.NewLine + cmd;
        }

        /// <summary>
        /// Builds the same way as BuildUninstallCommand, with only the action changed to Repair.
        /// </summary>
        public string BuildRepairCommand(string filePath)
        {
            var msiPath = Path.GetFileName(MsiDatabaseManager.GetDatabase().MsiFilePath);
            var mstPath = Path.GetFileName(MsiDatabaseManager.GetDatabase().MstFilePath);
            var propertyTable = MsiDatabaseManager.GetDatabase().FindTable("Property");
            var productCode = propertyTable?.FindRows().Where("Property", "ProductCode").GetSingleResult()?["Value"].ValueAsString();
            var productName = propertyTable?.FindRows().Where("Property", "ProductName").GetSingleResult()?["Value"].ValueAsString();
            var productVersion = propertyTable?.FindRows().Where("Property", "ProductVersion").GetSingleResult()?["Value"].ValueAsString();
            var mstFileName = Path.GetFileName(filePath);
            var hashTags = $"#{msiPath}; {mstPath}; ProductName: {productName}; ProductVersion: {productVersion}";
            var cmd = $"Execute-MSI -Action 'Repair' -Path '{productCode}'";
            return hashTags + Environment.NewLine + cmd;
        }

        public bool IsSupported(string filePath)
        {
            return  ".mst".Equals(Path.GetExtension(filePath), StringComparison.OrdinalIgnoreCase);
        }

        public bool RequiresDatabase()
        {
            return true;
        }
    }
}
