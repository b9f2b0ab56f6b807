/*
 * Chooses how to install a dependency from its install script. An empty script means manual
 * installation, a script starting with winget is handed to the winget installer, and anything else
 * fails as unsupported. The method returns true only when that delegated install succeeds.
 */
using Microsoft.Deployment.WindowsInstaller;

namespace SelraTix.Msi.PackageDependencies
{
    public class PackageDependencyInstaller : IPackageDependencyInstaller
    {
        private readonly IPackageDependencyInstaller _wingetPackageDependencyInstaller;

        public PackageDependencyInstaller()
        {
            _wingetPackageDependencyInstaller = new WinGetPackageDependencyInstaller();
        }

        public bool Install(Session session, string installScript, string displayName, out string errorMessage)
        {
            if (string.IsNullOrEmpty(installScript))
            {
                errorMessage = $"Dependency \"{displayName}\" must be installed manually.";
                return false;
            }

            // The check is case-sensitive, so a script starting with WinGet falls through to the
            // not-implemented message.
            if (installScript.StartsWith("winget"))
                return _wingetPackageDependencyInstaller.Install(session, installScript, displayName, out errorMessage);

            errorMessage = "Installer not implemented for dependency.";
            return false;
        }
    }
}
