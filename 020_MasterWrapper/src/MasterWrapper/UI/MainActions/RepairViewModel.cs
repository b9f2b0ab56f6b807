using SelraTix.AppDeployToolkit;
using SelraTix.Blueprints.Api.Models;
using SelraTix.WinUI.Commons.Dialogs;
using MasterWrapper.Services;

namespace MasterWrapper.UI.MainActions;

/// <summary>
/// The repair section; an installer added here brings no processes to close.
/// </summary>
internal class RepairViewModel : MainActionViewModel
{
    public RepairViewModel(ExecuteInstallerCommandBuilderLocator builderLocator, OpenDatabaseService openDatabaseService, IDialogManager dialogManager)
        : base(project => project.DeployApplicationPs1File.Repair, MainAction_type.Repair, builderLocator, openDatabaseService, dialogManager)
    {
    }

    protected override string BuildCommand(IExecuteInstallerCommandBuilder builder, string filePath, AdtVersion version) => builder.BuildRepairCommand(filePath, version);

    protected override string BuildCommand(IExecuteInstallerCommandBuilder builder, MainAction action, AdtVersion version) => builder.BuildRepairCommand(action, version);
}
