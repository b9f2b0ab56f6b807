/*
 * Contract for installing one dependency from its install script: it returns true on success,
 * otherwise false with a reason in errorMessage.
 */
using Microsoft.Deployment.WindowsInstaller;

namespace SelraTix.Msi.PackageDependencies
{
    public interface IPackageDependencyInstaller
    {
        bool Install(Session session, string installScript, string displayName, out string errorMessage);
    }
}
