using CommunityToolkit.Mvvm.Messaging;
using System.Collections.Generic;
using SelraTix.AppDeployToolkit;
using SelraTix.Blueprints.Api.Models;
using SelraTix.WinUI.Commons.Dialogs;
using MasterWrapper.Services;
using MasterWrapper.UI.Messages;

namespace MasterWrapper.UI.MainActions;

/// <summary>
/// The installation section. The first installer added is the main installer: its path starts the
/// blueprint lookup.
/// </summary>
internal class InstallViewModel : MainActionViewModel
{
    public InstallViewModel(ExecuteInstallerCommandBuilderLocator builderLocator, OpenDatabaseService openDatabaseService, IDialogManager dialogManager)
        : base(project => project.DeployApplicationPs1File.Install, MainAction_type.Install, builderLocator, openDatabaseService, dialogManager)
    {
    }

    protected override string BuildCommand(IExecuteInstallerCommandBuilder builder, string filePath, AdtVersion version) => builder.BuildInstallCommand(filePath, version);

    protected override string BuildCommand(IExecuteInstallerCommandBuilder builder, MainAction action, AdtVersion version) => builder.BuildInstallCommand(action, version);

    protected override void SendInstallerAdded(string filePath, IReadOnlyCollection<string> executables, bool isFirst)
    {
        if (isFirst)
        {
            Messenger.Send(new MainInstallerLoadedMessage(filePath, executables));
        }
        else
        {
            Messenger.Send(new InstallerAddedToInstallationMessage(filePath, executables));
        }
    }
}
