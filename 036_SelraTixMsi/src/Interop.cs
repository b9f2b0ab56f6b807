/*
 * Gathers the Windows Installer and kernel32 constants, the callback delegate type and the
 * P/Invoke signatures that the embedded UI code calls. The enums copy native numeric values.
 * Message types sit in the top byte of a message code, log modes are bit flags, and UI levels put
 * a base level in the low bits with modifier flags above it. Raw message codes must be masked with
 * MessageTypeMask before they are cast to MsiInstallMessage. Most imports return a Win32 error
 * code as uint, and the string getters fill a StringBuilder whose capacity is passed through a ref
 * length.
 */
namespace SelraTix.Msi
{
    using System;
    using System.Text;
    using System.Runtime.InteropServices;
    using Microsoft.Win32.SafeHandles;

    internal static class Interop
    {
        /// <summary>
        /// Selects the message type byte; the lower 24 bits hold other flags that are not part of
        /// the type.
        /// </summary>
        public const uint MessageTypeMask = 0xff000000;

        /// <summary>
        /// Signature of an external UI callback: context pointer, full unmasked message type and
        /// record handle, returning an MsiMessageResult value.
        /// </summary>
        public delegate int MsiInstallUIHandlerRecord(IntPtr context, uint messageType, IntPtr hRecord);

        /// <summary>
        /// Dialog-style answers a handler returns; None (0) means the handler took no action.
        /// </summary>
        public enum MsiMessageResult
        {
            Error = -1,
            None = 0,
            OK = 1,
            Cancel = 2,
            Abort = 3,
            Retry = 4,
            Ignore = 5,
            Yes = 6,
            No = 7
        };

        /// <summary>
        /// Each value is a type code shifted into the top byte, e.g. Progress is 0x0A &lt;&lt; 24 =
        /// 0x0A000000.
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
            InstallEnd = 0x1B000000L
        }

        /// <summary>
        /// Each message bit is 1 shifted by the message type code, e.g. Progress code 0x0A gives 1
        /// &lt;&lt; 10, and InstallStart 0x1A gives 1 &lt;&lt; 26.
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
            /// <summary>
            /// Progress has the same bit as PropertyDump, Initialize the same as Verbose, Terminate
            /// as ExtraDebug and ShowDialog as LogOnlyOnError, so setting one name also sets the
            /// other.
            /// </summary>
            Progress = (1 << 10),
            Initialize = (1 << 12),
            Terminate = (1 << 13),
            ShowDialog = (1 << 14),

            FilesInUse = (1 << 5),
            RMFilesInUse = (1 << 25),

            InstallStart = (1 << 26),
            InstallEnd = (1 << 27)
        }

        [Flags]
        public enum MsiInstallLogAttributes : uint
        {
            None = 0,
            Append = (1 << 0),
            FlushEachLine = (1 << 1)
        }

        /// <summary>
        /// Values 0 to 5 are exclusive base levels and 0x20 upward are modifiers ORed onto them,
        /// e.g. Basic | ProgressOnly = 0x43.
        /// </summary>
        [Flags]
        public enum MsiInstallUILevel : uint
        {
            NoChange = 0,
            Default = 1,
            None = 2,
            Basic = 3,
            Reduced = 4,
            Full = 5,
            HideCancel = 0x20,
            ProgressOnly = 0x40,
            EndDialog = 0x80,
            SourceResOnly = 0x100,
            UacOnly = 0x200
        }

        [DllImport("msi", CharSet = CharSet.Auto)]
        public static extern uint MsiEnableLog(
            MsiInstallLogMode mode,
            string file,
            MsiInstallLogAttributes attributes);

        /// <summary>
        /// The callback is marshaled as a raw function pointer, so the delegate must stay
        /// referenced for as long as it is registered; the previous handler comes back through the
        /// out parameter.
        /// </summary>
        [DllImport("msi", CharSet = CharSet.Auto)]
        public static extern uint MsiSetExternalUIRecord(
            [MarshalAs(UnmanagedType.FunctionPtr)] MsiInstallUIHandlerRecord puiHandler,
            MsiInstallLogMode dwMessageFilter,
            IntPtr pvContext,
            out MsiInstallUIHandlerRecord ppuiPrevHandler);

        /// <summary>
        /// Returns the previous UI level; parentWnd supplies the window and receives the previous
        /// one.
        /// </summary>
        [DllImport("msi", CharSet = CharSet.Auto)]
        public static extern Interop.MsiInstallUILevel MsiSetInternalUI(Interop.MsiInstallUILevel level, ref IntPtr parentWnd);

        [DllImport("msi", CharSet = CharSet.Auto)]
        public static extern uint MsiInstallProduct(string product, string commandLine);

        /// <summary>
        /// On entry the ref count is the buffer capacity in characters, and on return it is the
        /// length written or needed.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        public static extern uint MsiFormatRecord(IntPtr hInstall, IntPtr hRecord, StringBuilder szResultBuf, ref uint pcchResultBuf);

        /// <summary>
        /// Uses the same capacity and length convention as MsiFormatRecord.
        /// </summary>
        [DllImport("msi", CharSet = CharSet.Auto)]
        public static extern uint MsiRecordGetString(IntPtr hRecord, uint field, StringBuilder value, ref uint valueSize);

        [DllImport("msi", CharSet = CharSet.Auto)]
        public static extern uint MsiRecordGetFieldCount(IntPtr record);

        [DllImport("msi", CharSet = CharSet.Auto)]
        public static extern uint MsiGetProperty(IntPtr hInstall, string szName, StringBuilder szValueBuf, ref uint pcchValueBuf);

        /// <summary>
        /// The installed key path of a product's component: a file's full path, or a folder's path ending in "\".
        /// </summary>
        [DllImport("msi", CharSet = CharSet.Auto)]
        public static extern int MsiGetComponentPath(string szProduct, string szComponent, StringBuilder lpPathBuf, ref uint pcchBuf);

        /// <summary>
        /// Takes a process handle from OpenProcess, which the caller must release with CloseHandle.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool QueryFullProcessImageName(IntPtr hProcess, int dwFlags, StringBuilder lpExeName, out int size);

        [DllImport("kernel32.dll")]
        public static extern IntPtr OpenProcess(int dwDesiredAccess, bool bInheritHandle, int dwProcessId);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CloseHandle(IntPtr hHandle);
    }
}
