// Stands in for WiX DTF's Installer and ShortcutTarget (Microsoft.Deployment.WindowsInstaller), which are not
// served on NuGet. These are installer engine calls (msi.dll); there is no engine on this machine, so each one
// says so plainly.
namespace Microsoft.Deployment.WindowsInstaller
{
    using System;

    public struct ShortcutTarget
    {
        public string ProductCode { get; }

        public string Feature { get; }

        public string ComponentCode { get; }
    }

    public static class Installer
    {
        private const string NoEngine = " is not available here: there is no Windows Installer engine on this machine.";

        public static InstallUIOptions SetInternalUI(InstallUIOptions uiOptions)
        {
            throw new NotSupportedException("Setting the installer's user interface" + NoEngine);
        }

        public static Session OpenPackage(string packagePath, bool ignoreMachineState)
        {
            throw new NotSupportedException("Opening an installer session on '" + packagePath + "'" + NoEngine);
        }

        public static ShortcutTarget GetShortcutTarget(string shortcut)
        {
            throw new NotSupportedException("Resolving an advertised shortcut" + NoEngine);
        }

        public static string ProvideComponent(string product, string feature, string component, InstallMode installMode)
        {
            throw new NotSupportedException("Providing an installed component" + NoEngine);
        }
    }
}
