using SelraTix.AppDeployToolkit;

namespace SelraTix.Toolbox.Helpers
{
    /// <summary>
    /// Lines of PSADT script that uninstall an installed app, written the way the toolkit's upgrade
    /// actions write them (SelraTix.AppDeployToolkit V3/V4 RemoveMsiUsingProductCodeScript,
    /// RemoveExeUsingCommandLineScript): v3 functions, or with isV4 the v4 ones.
    /// </summary>
    internal static class PSADTHelpers
    {
        /// <summary>
        /// The comment line the toolkit's upgrade actions put above a removal.
        /// </summary>
        internal static string WriteUninstallComment(string displayName, string version)
        {
            return $"#ProductName: {displayName}; ProductVersion: {version}";
        }

        internal static string WriteMsiUninstallCommand(string productCode, bool isV4)
        {
            return isV4
                ? $"Uninstall-ADTApplication -ApplicationType \"MSI\" -ProductCode \"{productCode}\""
                : $"Execute-MSI -Action \"Uninstall\" -Path \"{productCode}\"";
        }

        /// <summary>
        /// Runs the uninstall program with its arguments. The product code (the uninstall key's
        /// name) names the entry only; the command needs the program and its arguments.
        /// </summary>
        internal static string WriteExeUninstallCommand(string productCode, string executableFilePath, string argumentList, bool isV4)
        {
            var command = isV4
                ? $"Start-ADTProcess -FilePath \"{ScriptUtils.EscapeString(executableFilePath, "\"")}\""
                : $"Execute-Process -Path \"{ScriptUtils.EscapeString(executableFilePath)}\"";

            if (!string.IsNullOrEmpty(argumentList))
            {
                command += isV4
                    ? $" -ArgumentList \"{ScriptUtils.EscapeString(argumentList, "\"")}\""
                    : $" -Parameters \"{ScriptUtils.EscapeString(argumentList)}\"";
            }

            return command;
        }

        /// <summary>
        /// MSIX packages have no toolkit function; the package is removed for all users with
        /// PowerShell's own cmdlet.
        /// </summary>
        internal static string WriteMsixUninstallCommand(string packageFullName)
        {
            return $"Remove-AppxPackage -Package \"{packageFullName}\" -AllUsers";
        }
    }
}
