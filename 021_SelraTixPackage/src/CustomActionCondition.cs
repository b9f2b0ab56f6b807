/*
 * Defines named values for install, repair, uninstall, and two combinations of them.
 */
namespace SelraTix.Package;

public enum CustomActionCondition
{
    Install,
    Repair,
    InstallAndRepair,
    UninstallAndRepair,
    Uninstall
}
