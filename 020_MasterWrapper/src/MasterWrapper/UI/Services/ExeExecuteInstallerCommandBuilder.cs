/*
 * Builds Execute-Process lines for .exe installers using only the file name, without its
 * directory. Install and uninstall produce the same line with empty parameters, and repair yields
 * null. No database is needed.
 */
using System;
using System.IO;

namespace MasterWrapper.UI.Services
{
    internal class ExeExecuteInstallerCommandBuilder : IExecuteInstallerCommandBuilder
    {
        public string BuildInstallCommand(string filePath)
        {
            return $"Execute-Process -Path '{Path.GetFileName(filePath)}' -Parameters ''";
        }

        public string BuildUninstallCommand(string filePath)
        {
            return $"Execute-Process -Path '{Path.GetFileName(filePath)}' -Parameters ''";
        }

        public string BuildRepairCommand(string filePath)
        {
            return null;
        }

        public bool IsSupported(string filePath)
        {
            // The extension comparison ignores case, so "SETUP.EXE" is accepted.
            return  ".exe".Equals(Path.GetExtension(filePath), StringComparison.OrdinalIgnoreCase);
        }

        public bool RequiresDatabase()
        {
            return false;
        }
    }
}
