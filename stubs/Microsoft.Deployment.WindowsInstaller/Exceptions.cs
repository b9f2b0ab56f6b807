// Stands in for WiX DTF's InstallerException and InstallCanceledException (Microsoft.Deployment.WindowsInstaller),
// which are not served on NuGet. ErrorCode holds the Windows Installer error code (libmsi keeps Wine's codes).
namespace Microsoft.Deployment.WindowsInstaller
{
    using System;

    public class InstallerException : SystemException
    {
        public InstallerException(string message)
            : this(message, 1627)
        {
        }

        public InstallerException(string message, Exception innerException)
            : base(message, innerException)
        {
            ErrorCode = 1627;
        }

        internal InstallerException(string message, int errorCode)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        /// <summary>The Windows Installer error code, e.g. 1627 for a failed function.</summary>
        public int ErrorCode { get; }
    }

    public class InstallCanceledException : InstallerException
    {
        public InstallCanceledException()
            : base("The installation was canceled by the user.", 1602)
        {
        }
    }
}
