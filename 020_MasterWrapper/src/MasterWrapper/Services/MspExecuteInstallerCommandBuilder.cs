/*
 * Builds toolkit commands that apply a patch file with the Patch action, from either a file path
 * or a MainAction's file name and arguments. The uninstall and repair forms here return null. V4
 * uses the Start-ADTMsiProcess syntax; every other version uses Execute-MSI with different
 * parameter names.
 */
using SelraTix.AppDeployToolkit;
using SelraTix.Blueprints.Api.Models;
using System.IO;

namespace MasterWrapper.Services;

internal partial class MspExecuteInstallerCommandBuilder : IExecuteInstallerCommandBuilder
{
    public string BuildInstallCommand(string filePath, AdtVersion version)
    {
        // Only the file name is kept, so C:\pkgs\fix.msp gives -FilePath 'fix.msp' for V4.
        return DoBuildCommand("Patch", Path.GetFileName(filePath), version);
    }

    public string BuildUninstallCommand(string filePath, AdtVersion version)
    {
        return null;
    }

    public string BuildRepairCommand(string filePath, AdtVersion version)
    {
        return null;
    }

    public string BuildInstallCommand(MainAction action, AdtVersion version)
    {
        return DoBuildCommand("Patch", action.FileName, version, action.Arguments);
    }

    public string SupportedFileExtension()
    {
        return ".msp";
    }

    public bool RequiresDatabase()
    {
        return true;
    }

    private static string DoBuildCommand(string action, string filePathArg, AdtVersion version, string arguments = "")
    {
        // Null, empty or whitespace-only arguments count as none, so no extra parameter is added.
        var hasAdditionalArgumentList = !string.IsNullOrWhiteSpace(arguments);

        if (version == AdtVersion.V4)
        {
            var result = $"Start-ADTMsiProcess -Action '{action}' -FilePath '{EscapeSingleQuotes(filePathArg)}'";

            if (hasAdditionalArgumentList)
            {
                result += $" -AdditionalArgumentList '{EscapeSingleQuotes(arguments)}'";
            }

            return result;
        }
        else
        {
            var result = $"Execute-MSI -Action '{action}' -Path '{EscapeSingleQuotes(filePathArg)}'";

            if (hasAdditionalArgumentList)
            {
                result += $" -AddParameters '{EscapeSingleQuotes(arguments)}'";
            }

            return result;
        }
    }

    private static string EscapeSingleQuotes(string value)
    {
        // PowerShell single-quoted strings escape a quote by doubling it, so O'Brien becomes
        // O''Brien; null stays null and prints as nothing inside the quotes.
        return value?.Replace("'", "''");
    }
}
