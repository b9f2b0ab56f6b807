/*
 * Declares P/Invoke signatures and constants for driving Windows Installer from managed code:
 * enabling a log file, choosing the internal UI level, registering a record-based external UI
 * callback, installing a product, and reading strings out of records and install properties. A few
 * kernel32 functions for opening a process, reading its image path and closing handles sit
 * alongside them. The MSI calls return a Win32 error code as uint rather than throwing, so callers
 * check it themselves.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SelraTix.Msi
{
    internal static class Interop
    {
        /// <summary>
        /// Keeps only the top byte of a messageType, which is the byte every MsiInstallMessage
        /// value occupies; for example 0x0A000123 &amp; 0xFF000000 gives 0x0A000000, which is
        /// Progress.
        /// </summary>
        public const uint MessageTypeMask = 0xFF000000;

        /// <summary>
        /// Every value sits in the top byte only, so compare it with messageType after applying
        /// MessageTypeMask. The enum is long-backed while the mask and the handler argument are
        /// uint, so the comparison needs a cast.
        /// </summary>
        public enum MsiInstallMessage : long
        {
            FatalExit = 0x00000000L,
            Error = 0x01000000L,
            Warning = 0x02000000L,
            User = 0x03000000L,
            Info = 0x04000000L,
            FilesInUse = 0x05000000L,
            ResolveSource = 0x06000000L,
            OutOfDiskSpace = 0x07000000L,
            ActionStart = 0x08000000L,
            ActionData = 0x09000000L,
            Progress = 0x0A000000L,
            CommonData = 0x0B000000L,
            Initialize = 0x0C000000L,
            Terminate = 0x0D000000L,
            ShowDialog = 0x0E000000L,
            Performance = 0x0F000000L,
            RMFilesInUse = 0x19000000L,
            InstallStart = 0x1A000000L,
            InstallEnd = 0x1B000000L,
        }

        public enum MsiMessageResult
        {
            Error = -1, //If the dialog failed to be created
            None = 0, //Return for a non-modal dialog
            OK = 1, //The OK button was selected
            Cancel, //The Cancel button was selected
            Abort,
            Retry,
            Ignore,
            Yes,
            No
        }

        /// <summary>
        /// Filter bits for logging and for MsiSetExternalUIRecord. Several members share a bit, so
        /// they are interchangeable in a mask; for example, Progress and PropertyDump both set
        /// 0x400.
        /// </summary>
        [Flags]
        public enum MsiInstallLogMode : uint
        {
            FatalExit = (1 << 0),
            Error = (1 << 1),
            Warning = (1 << 2),
            User = (1 << 3),
            Info = (1 << 4),
            ResolveSource = (1 << 6),
            OutOfDiskSpace = (1 << 7),
            ActionStart = (1 << 8),
            ActionData = (1 << 9),
            CommonData = (1 << 11),
            PropertyDump = (1 << 10),
            Verbose = (1 << 12),
            ExtraDebug = (1 << 13),
            LogOnlyOnError = (1 << 14),
            LogPerformance = (1 << 15),
            Progress = (1 << 10),
            Initialize = (1 << 12),
            Terminate = (1 << 13),
            ShowDialog = (1 << 14),
            FilesInUse = (1 << 5),
            RMFilesInUse = (1 << 25),
            InstallStart = (1 << 26),
            InstallEnd = (1 << 27),
        }

        [Flags]
        public enum MsiInstallLogAttributes : uint
        {
            None = 0x00,
            Append = (1 << 0),
            FlushEachLine = (1 << 1)
        }

        [DllImport("msi", CharSet = CharSet.Auto)]
        public static extern uint MsiEnableLog(MsiInstallLogMode mode,
            string file, MsiInstallLogAttributes attributes);

        /// <summary>
        /// Only a function pointer to puiHandler is passed across, so the delegate must stay
        /// referenced from managed code for as long as the installer may call it, or the garbage
        /// collector may reclaim it. ppuiPrevHandler receives the handler that this one replaces.
        /// </summary>
        [DllImport("msi", CharSet = CharSet.Auto)]
        public static extern uint MsiSetExternalUIRecord(
            [MarshalAs(UnmanagedType.FunctionPtr)] MsiInstallUIHandlerRecord puiHandler,
            MsiInstallLogMode dwMessageFilter, IntPtr pvContext,
            out MsiInstallUIHandlerRecord ppuiPrevHandler);

        [DllImport("msi", CharSet = CharSet.Auto)]
        public static extern MsiInstallUILevel MsiSetInternalUI(MsiInstallUILevel level, ref IntPtr parentWnd);

        [DllImport("msi", CharSet = CharSet.Auto)]
        public static extern uint MsiInstallProduct(string product, string commandLine);

        /// <summary>
        /// pcchResultBuf carries the StringBuilder capacity in characters on entry and the
        /// resulting length on return. MsiRecordGetString and MsiGetProperty use the same in/out
        /// sizing.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        public static extern uint MsiFormatRecord(IntPtr hInstall, IntPtr hRecord, StringBuilder szResultBuf, ref uint pcchResultBuf);

        [DllImport("msi", CharSet = CharSet.Auto)]
        public static extern uint MsiRecordGetString(IntPtr hRecord, uint field, StringBuilder value, ref uint valueSize);

        [DllImport("msi", CharSet = CharSet.Auto)]
        public static extern uint MsiRecordGetFieldCount(IntPtr record);

        [DllImport("msi", CharSet = CharSet.Auto)]
        public static extern uint MsiGetProperty(IntPtr hInstall, string szName, StringBuilder szValueBuf, ref uint pcchValueBuf);

        [DllImport("kernel32.dll")]
        public static extern bool QueryFullProcessImageName([In] IntPtr hProcess, [In] int dwFlags, [Out] StringBuilder lpExeName, out int size);

        [DllImport("kernel32.dll")]
        public static extern IntPtr OpenProcess(int dwDesiredAccess, bool bInheritHandle, int dwProcessId);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle([In] IntPtr hHandle);

        /// <summary>
        /// Values 0 to 5 are mutually exclusive levels, not bits. Values of 32 and above are
        /// modifier bits to OR onto one level; for example, None | ProgressOnly = 66.
        /// </summary>
        [Flags]
        public enum MsiInstallUILevel : uint //INSTALLUILEVEL
        {
            NoChange = 0,
            Default = 1, // Complete with confirmations
            None = 2, // Completed silent
            Basic = 3, // Reduced with confirmations, no errors
            Reduced = 4, // Reduced silent
            Full = 5, // Full with confirmations
            ProgressOnly = 64,
            HideCancel = 32,
            EndDialog = 128,
            SourceResOnly = 256,
            UacOnly = 512
        }

        /// <summary>
        /// Receives the context given at registration, a messageType whose top byte selects the
        /// MsiInstallMessage, and a record handle. Its int result corresponds to an
        /// MsiMessageResult value.
        /// </summary>
        public delegate int MsiInstallUIHandlerRecord(IntPtr context, uint messageType, IntPtr hRecord);
    }
}
