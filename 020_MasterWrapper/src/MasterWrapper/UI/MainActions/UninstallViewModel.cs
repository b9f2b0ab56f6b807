using CommunityToolkit.Mvvm.Messaging;
using System.Collections.Generic;
using SelraTix.AppDeployToolkit;
using SelraTix.Blueprints.Api.Models;
using SelraTix.WinUI.Commons.Dialogs;
using MasterWrapper.Services;
using MasterWrapper.UI.Messages;

namespace MasterWrapper.UI.MainActions;

/// <summary>
/// The uninstallation section.
/// </summary>
internal class UninstallViewModel : MainActionViewModel
{
    public UninstallViewModel(ExecuteInstallerCommandBuilderLocator builderLocator, OpenDatabaseService openDatabaseService, IDialogManager dialogManager)
        : base(project => project.DeployApplicationPs1File.Uninstall, MainAction_type.Uninstall, builderLocator, openDatabaseService, dialogManager)
    {
    }

    protected override string BuildCommand(IExecuteInstallerCommandBuilder builder, string filePath, AdtVersion version) => builder.BuildUninstallCommand(filePath, version);

    protected override string BuildCommand(IExecuteInstallerCommandBuilder builder, MainAction action, AdtVersion version) => builder.BuildUninstallCommand(action, version);

    protected override void SendInstallerAdded(string filePath, IReadOnlyCollection<string> executables, bool isFirst)
    {
        Messenger.Send(new InstallerAddedToUninstallationMessage(filePath, executables));
    }
}
