using SelraTix.AppDeployToolkit;
using SelraTix.Blueprints.Api.Models;

namespace MasterWrapper.Services;

internal partial class MspExecuteInstallerCommandBuilder
{
    /// <summary>
    /// As for a file, no uninstall is generated for a patch.
    /// </summary>
    public string BuildUninstallCommand(MainAction action, AdtVersion version)
    {
        return null;
    }

    public string BuildRepairCommand(MainAction action, AdtVersion version)
    {
        return null;
    }
}
