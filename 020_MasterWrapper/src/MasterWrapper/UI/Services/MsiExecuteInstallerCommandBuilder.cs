/*
 * Builds Execute-MSI lines for .msi files. Install refers to the file name. Uninstall and repair
 * read ProductCode, ProductName and ProductVersion from the Property table of the database
 * currently held by MsiDatabaseManager, so that database must be open when they are called;
 * RequiresDatabase returning true signals this to callers.
 */
using System;
using System.IO;
using SelraTix.Database;

namespace MasterWrapper.UI.Services
{
    internal class MsiExecuteInstallerCommandBuilder : IExecuteInstallerCommandBuilder
    {
        public string BuildInstallCommand(string filePath)
        {
            return $"Execute-MSI -Action 'Install' -Path '{Path.GetFileName(filePath)}'";
        }

        public string BuildUninstallCommand(string filePath)
        {
            var propertyTable = MsiDatabaseManager.GetDatabase().FindTable("Property");
            // A missing Property table or row leaves the value null, and string interpolation
            // renders null as empty, giving for example "-Path ''".
            var productCode = propertyTable?.FindRows().Where("Property", "ProductCode").GetSingleResult()?["Value"].ValueAsString();
            var productName = propertyTable?.FindRows().Where("Property", "ProductName").GetSingleResult()?["Value"].ValueAsString();
            var productVersion = propertyTable?.FindRows().Where("Property", "ProductVersion").GetSingleResult()?["Value"].ValueAsString();
            var msiFileName = Path.GetFileName(filePath);
            // For C:\pkg\Foo.msi the first line starts "#Foo.msi; ProductName: ", followed by the
            // table values. The leading # makes it a PowerShell comment.
            var hashTags = $"#{msiFileName}; ProductName: {productName}; ProductVersion: {productVersion}";
            var cmd = $"Execute-MSI -Action 'Uninstall' -Path '{productCode}'";
            // The comment line goes above the command, and the command targets the product code
            // rather than the file.
            return hashTags + System.Environment.NewLine + cmd;
        }

        /// <summary>
        /// Builds the same way as BuildUninstallCommand, with only the action changed to Repair.
        /// </summary>
        public string BuildRepairCommand(string filePath)
        {
            var propertyTable = MsiDatabaseManager.GetDatabase().FindTable("Property");
            var productCode = propertyTable?.FindRows().Where("Property", "ProductCode").GetSingleResult()?["Value"].ValueAsString();
            var productName = propertyTable?.FindRows().Where("Property", "ProductName").GetSingleResult()?["Value"].ValueAsString();
            var productVersion = propertyTable?.FindRows().Where("Property", "ProductVersion").GetSingleResult()?["Value"].ValueAsString();
            var msiFileName = Path.GetFileName(filePath);
            var hashTags = $"#{msiFileName}; ProductName: {productName}; ProductVersion: {productVersion}";
            var cmd = $"Execute-MSI -Action 'Repair' -Path '{productCode}'";
            return hashTags + System.Environment.NewLine + cmd;
        }

        public bool IsSupported(string filePath)
        {
            return  ".msi".Equals(Path.GetExtension(filePath), StringComparison.OrdinalIgnoreCase);
        }

        public bool RequiresDatabase()
        {
            return true;
        }
    }
}
