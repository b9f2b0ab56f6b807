using System;
using System.IO;
using SelraTix.AppDeployToolkit;
using SelraTix.Blueprints.Api.Models;

namespace MasterWrapper.Services;

internal partial class MstExecuteInstallerCommandBuilder
{
    /// <summary>
    /// Without an open database the installer is taken to be the MSI named like the transform, the
    /// pairing OpenDatabaseService looks for first.
    /// </summary>
    public string BuildInstallCommand(MainAction action, AdtVersion version)
    {
        var mstFileName = Path.GetFileName(action.FileName);
        return DoBuildCommand("Install", Path.ChangeExtension(mstFileName, ".msi"), "FilePath", version, mstFileName, action.Arguments);
    }

    public string BuildUninstallCommand(MainAction action, AdtVersion version)
    {
        return BuildProductCommand("Uninstall", action, version);
    }

    public string BuildRepairCommand(MainAction action, AdtVersion version)
    {
        return BuildProductCommand("Repair", action, version);
    }

    /// <summary>
    /// Uninstall and repair go by the product code when the action has one, like the database
    /// variants; otherwise by the MSI file with the transform.
    /// </summary>
    private static string BuildProductCommand(string verb, MainAction action, AdtVersion version)
    {
        var mstFileName = Path.GetFileName(action.FileName);
        var comment = "#" + mstFileName;
        if (!string.IsNullOrWhiteSpace(action.ProductName))
        {
            comment += "; ProductName: " + action.ProductName;
        }

        if (!string.IsNullOrWhiteSpace(action.ProductVersion))
        {
            comment += "; ProductVersion: " + action.ProductVersion;
        }

        var command = string.IsNullOrWhiteSpace(action.ProductCode)
            ? DoBuildCommand(verb, Path.ChangeExtension(mstFileName, ".msi"), "FilePath", version, mstFileName, action.Arguments)
            : DoBuildCommand(verb, action.ProductCode, "ProductCode", version, arguments: action.Arguments);
        return comment + Environment.NewLine + command;
    }
}
