/*
 * Builds toolkit commands for a transform applied to an installer database. Every method reads the
 * database held by MsiDatabaseManager, so one must be open before any call. Install targets the
 * database file and passes the transform's file name as a transform parameter. Uninstall and
 * repair target the ProductCode read from the Property table, with a PowerShell comment line above
 * the command that names both files and the product name and version.
 */
using SelraTix.AppDeployToolkit;
using SelraTix.Database;
using System;
using System.IO;

namespace MasterWrapper.Services;

internal partial class MstExecuteInstallerCommandBuilder : IExecuteInstallerCommandBuilder
{
    public string BuildInstallCommand(string filePath, AdtVersion version)
    {
        // The command installs the open database's file; filePath only supplies the transform's
        // name.
        var dbPath = MsiDatabaseManager.GetDatabase().MsiFilePath;

        return DoBuildCommand("Install", Path.GetFileName(dbPath), "FilePath", version, Path.GetFileName(filePath));
    }

    public string BuildUninstallCommand(string filePath, AdtVersion version)
    {
        var msiDb = MsiDatabaseManager.GetDatabase();

        var msiFileName = Path.GetFileName(msiDb.MsiFilePath);

        var mstFileName = Path.GetFileName(msiDb.MstFilePath);

        var propertyTable = msiDb.FindTable("Property");

        // With ?. on the table, a missing Property table makes the whole chain null, and the
        // command then reads -ProductCode ''.
        var productCode = propertyTable
            ?.FindRows()
            .Where("Property", "ProductCode")
            .GetSingleResult()?["Value"]
            .ValueAsString().Trim();

        var productName = propertyTable
            ?.FindRows()
            .Where("Property", "ProductName")
            .GetSingleResult()?["Value"]
            .ValueAsString().Trim();

        var productVersion = propertyTable
            ?.FindRows()
            .Where("Property", "ProductVersion")
            .GetSingleResult()?["Value"]
            .ValueAsString().Trim();

        // A leading # makes this a PowerShell comment line, e.g. "#app.msi; app.mst; ProductName:
        // App; ProductVersion: 1.0".
        var uninstallComment = $"#{msiFileName}; {mstFileName}; ProductName: {productName}; ProductVersion: {productVersion}";

        // No transform name is passed, so no transform parameter is added.
        var uninstallCommand = DoBuildCommand("Uninstall", productCode, "ProductCode", version);

        return $"{uninstallComment}{Environment.NewLine}{uninstallCommand}";
    }

    /// <summary>
    /// Same steps as uninstall, with the Repair action.
    /// </summary>
    public string BuildRepairCommand(string filePath, AdtVersion version)
    {
        var msiDb = MsiDatabaseManager.GetDatabase();

        var msiFileName = Path.GetFileName(msiDb.MsiFilePath);

        var mstFileName = Path.GetFileName(msiDb.MstFilePath);

        var propertyTable = msiDb.FindTable("Property");

        var productCode = propertyTable
            ?.FindRows()
            .Where("Property", "ProductCode")
            .GetSingleResult()?["Value"]
            .ValueAsString().Trim();

        var productName = propertyTable
            ?.FindRows()
            .Where("Property", "ProductName")
            .GetSingleResult()?["Value"]
            .ValueAsString().Trim();

        var productVersion = propertyTable
            ?.FindRows()
            .Where("Property", "ProductVersion")
            .GetSingleResult()?["Value"]
            .ValueAsString().Trim();

        var repairComment = $"#{msiFileName}; {mstFileName}; ProductName: {productName}; ProductVersion: {productVersion}";

        var repairCommand = DoBuildCommand("Repair", productCode, "ProductCode", version);

        return $"{repairComment}{Environment.NewLine}{repairCommand}";
    }

    public string SupportedFileExtension()
    {
        return ".mst";
    }

    public bool RequiresDatabase()
    {
        return true;
    }

    private static string DoBuildCommand(string action, string filePathArg, string filePathArgName, AdtVersion version, string mstFileName = null, string arguments = "")
    {
        var hasAdditionalArgumentList = !string.IsNullOrWhiteSpace(arguments);

        if (version == AdtVersion.V4)
        {
            // V4 takes the parameter name from filePathArgName, e.g. -FilePath 'app.msi'
            // -Transforms 'app.mst' for install, or -ProductCode '…' for uninstall.
            var result = $"Start-ADTMsiProcess -Action '{action}' -{filePathArgName} '{EscapeSingleQuotes(filePathArg)}'";

            // A null mstFileName leaves out the transform parameter; uninstall and repair depend
            // on that.
            if (mstFileName != null)
            {
                result += $" -Transforms '{EscapeSingleQuotes(mstFileName)}'";
            }

            if (hasAdditionalArgumentList)
            {
                result += $" -AdditionalArgumentList '{EscapeSingleQuotes(arguments)}'";
            }

            return result;
        }
        else
        {
            // Older versions always use -Path, so for uninstall the product code appears after
            // -Path, and the transform parameter is the singular -Transform.
            var result = $"Execute-MSI -Action '{action}' -Path '{EscapeSingleQuotes(filePathArg)}'";

            if (mstFileName != null)
            {
                result += $" -Transform '{EscapeSingleQuotes(mstFileName)}'";
            }

            if (hasAdditionalArgumentList)
            {
                result += $" -AddParameters '{EscapeSingleQuotes(arguments)}'";
            }

            return result;
        }
    }

    private static string EscapeSingleQuotes(string value)
    {
        return value?.Replace("'", "''");
    }
}
