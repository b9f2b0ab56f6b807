/*
 * Builds an Execute-MSI Patch line for .msp files using the file name only. Uninstall and repair
 * yield null, so the uninstallation view adds no command for a patch. RequiresDatabase still
 * returns true, so callers collect and open database files for it.
 */
using System;
using System.IO;

namespace MasterWrapper.UI.Services
{
    internal class MspExecuteInstallerCommandBuilder : IExecuteInstallerCommandBuilder
    {
        public string BuildInstallCommand(string filePath)
        {
            return $"Execute-MSI -Action 'Patch' -Path '{Path.GetFileName(filePath)}'";
        }

        public string BuildUninstallCommand(string filePath)
        {
            return null;
        }

        public string BuildRepairCommand(string filePath)
        {
            return null;
        }

        public bool IsSupported(string filePath)
        {
            return  ".msp".Equals(Path.GetExtension(filePath), StringComparison.OrdinalIgnoreCase);
        }

        public bool RequiresDatabase()
        {
            return true;
        }
    }
}
