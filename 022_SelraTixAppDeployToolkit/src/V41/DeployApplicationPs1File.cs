/*
 * Builds the V41 script model. Session variables and the pre-install, pre-uninstall and pre-repair
 * phases use V41 types, while the main and post phases reuse V4 types unchanged.
 */
using SelraTix.AppDeployToolkit.V4;

namespace SelraTix.AppDeployToolkit.V41
{
    public class DeployApplicationPs1File : V4.DeployApplicationPs1File
    {
        public DeployApplicationPs1File(string text) : base(text)
        {
        }

        protected override void InitFragments(RootFragment psFile)
        {
            SessionVariables = new AdtSessionVariables(psFile);
            PreInstall = new PreInstallScript(psFile);
            // The fully qualified V4 names mark the phases that have no V41 type.
            Install = new V4.InstallScript(psFile);
            PostInstall = new V4.PostInstallScript(psFile);
            PreUninstall = new PreUninstallScript(psFile);
            Uninstall = new V4.UninstallScript(psFile);
            PostUninstall = new V4.PostUninstallScript(psFile);
            PreRepair = new PreRepairScript(psFile);
            Repair = new V4.RepairScript(psFile);
            PostRepair = new V4.PostRepairScript(psFile);
        }
    }
}
