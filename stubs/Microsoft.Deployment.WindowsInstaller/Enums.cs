// Stands in for WiX DTF's installer enums (Microsoft.Deployment.WindowsInstaller), which are not served on NuGet.
// Only the members the code uses, with Windows Installer's values.
namespace Microsoft.Deployment.WindowsInstaller
{
    public enum ActionResult
    {
        Success = 0,
        Failure = 2,
    }

    public enum InstallMessage
    {
        Error = 0x01000000,
        Info = 0x04000000,
        FilesInUse = 0x05000000,
    }

    public enum MessageResult
    {
        None = 0,
        OK = 1,
    }

    public enum InstallState
    {
        Unknown = -1,
        Absent = 2,
        Local = 3,
    }

    public enum InstallMode
    {
        NoDetection = -2,
    }

    public enum InstallUIOptions
    {
        Full = 5,
    }
}
