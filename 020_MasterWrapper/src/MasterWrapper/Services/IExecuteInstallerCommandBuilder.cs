/*
 * Builds installer command text for the deploy toolkit script, one implementation per file
 * extension, in the syntax of the given toolkit version. Each action has a file-path form and a
 * MainAction form. SupportedFileExtension names the handled extension, and RequiresDatabase says
 * whether an open installer database is needed.
 */
using SelraTix.AppDeployToolkit;
using SelraTix.Blueprints.Api.Models;

namespace MasterWrapper.Services;

interface IExecuteInstallerCommandBuilder
{
    string BuildInstallCommand(string filePath, AdtVersion version);
    
    string BuildUninstallCommand(string filePath, AdtVersion version);
    
    string BuildRepairCommand(string filePath, AdtVersion version);

    string BuildInstallCommand(MainAction action, AdtVersion version);

    string BuildUninstallCommand(MainAction action, AdtVersion version);

    string BuildRepairCommand(MainAction action, AdtVersion version);

    string SupportedFileExtension();

    bool RequiresDatabase();
}
