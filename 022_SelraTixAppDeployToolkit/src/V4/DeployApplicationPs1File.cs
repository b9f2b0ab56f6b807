using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.V4
{
    /// <summary>
    /// Parsed representation of an ADT 4 <c>Deploy-Application.ps1</c> script, exposing
    /// the session variables and the individual scripts (install, uninstall, etc.).
    /// </summary>
    public class DeployApplicationPs1File : SelraTix.AppDeployToolkit.DeployApplicationPs1File
    {
        /// <param name="text">The raw script text.</param>
        public DeployApplicationPs1File(string text) : base(text)
        {
        }

        /// <inheritdoc />
        protected override void InitFragments(RootFragment psFile)
        {
            // Built before the section scripts; each reads its own part of the same parsed root.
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
