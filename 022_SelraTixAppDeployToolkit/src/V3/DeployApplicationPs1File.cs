/*
 * Adapts the deployment-script model to version 3 scripts by plugging in the V3 session-variable
 * parsers and the nine V3 phase-fragment types.
 */
namespace SelraTix.AppDeployToolkit.V3;

public class DeployApplicationPs1File : SelraTix.AppDeployToolkit.DeployApplicationPs1File
{
    public DeployApplicationPs1File(string text) : base(text)
    {
    }

    /// <summary>
    /// Every phase object receives the same psFile root and pairs it with a matcher for its own
    /// section name.
    /// </summary>
    protected override void InitFragments(RootFragment psFile)
    {
        SessionVariables = new AdtSessionVariables();
        PreInstall = new PreInstallScript(psFile);
        Install = new InstallScript(psFile);
        PostInstall = new PostInstallScript(psFile);
        PreUninstall = new PreUninstallScript(psFile);
        Uninstall = new UninstallScript(psFile);
        PostUninstall = new PostUninstallScript(psFile);
        PreRepair = new PreRepairScript(psFile);
        Repair = new RepairScript(psFile);
        PostRepair = new PostRepairScript(psFile);
    }
}
