/*
 * Builds the V42 script model on the base DeployApplicationPs1File. Every session and phase object
 * comes from the V42 namespace, and each phase is found by the V42 matcher's New-Variable
 * declaration.
 */
namespace SelraTix.AppDeployToolkit.V42
{
    public class DeployApplicationPs1File : AppDeployToolkit.DeployApplicationPs1File
    {
        public DeployApplicationPs1File(string text) : base(text)
        {
        }

        protected override void InitFragments(RootFragment psFile)
        {
            SessionVariables = new AdtSessionVariables(psFile);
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
}
