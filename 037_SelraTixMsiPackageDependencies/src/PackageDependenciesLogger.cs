/*
 * Writes a message to the installer session log behind a fixed MP_PackageDependencies prefix, so
 * these messages can be found together.
 */
using Microsoft.Deployment.WindowsInstaller;

namespace SelraTix.Msi.PackageDependencies
{
    public static class PackageDependenciesLogger
    {
        public static void Log(Session session, string message)
        {
            session.Log("MP_PackageDependencies: " + message);
        }
    }
}
