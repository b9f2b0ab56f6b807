/*
 * Holds the single on/off flag for the installation progress command.
 */
namespace SelraTix.AppDeployToolkit;

public interface IShowInstallProgressCommand
{
    bool ShowInstallationProgress { get; set; }
}
