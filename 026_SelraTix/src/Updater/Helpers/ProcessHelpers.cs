/*
 * Starts helper processes in two ways: as a hidden child of the current process, or inside an
 * interactive user's Windows session. The session path takes the user token from
 * WTSQueryUserToken, duplicates it as a primary token, builds that user's environment block, and
 * launches the command on the interactive desktop. Afterwards it releases every handle and block
 * it obtained, whether or not the launch succeeded. The private structs and enums mirror only the
 * Win32 fields and values these calls need.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;

namespace SelraTix.Updater.Helpers
{
    internal class ProcessHelpers
    {
        #region Win API structs

        private struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public uint dwProcessId;
            public uint dwThreadId;
        }

        private enum SECURITY_IMPERSONATION_LEVEL
        {
            SecurityImpersonation = 2,
        }

        /// <summary>
        /// Field order and types must match the native STARTUPINFO layout, because the struct is
        /// passed by ref and cb tells Windows its size.
        /// </summary>
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        private enum TOKEN_TYPE
        {
            TokenPrimary = 1
        }

        #endregion

        #region Consts

        /// <summary>
        /// Requested on the duplicate so that one token carries every right needed by both the
        /// environment block and the launch.
        /// </summary>
        const uint TOKEN_ALL_ACCESS = 0xF01FF;
        /// <summary>
        /// Needed because CreateEnvironmentBlock produces a Unicode block; without this flag the
        /// child would misread pEnv.
        /// </summary>
        const uint CREATE_UNICODE_ENVIRONMENT = 0x00000400;

        #endregion

        #region Win API functions

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQueryUserToken(uint sessionId, out IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(
            IntPtr hExistingToken,
            uint dwDesiredAccess,
            IntPtr lpThreadAttributes,
            SECURITY_IMPERSONATION_LEVEL impersonationLevel,
            TOKEN_TYPE tokenType,
            out IntPtr phNewToken);

        [DllImport("userenv.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool CreateEnvironmentBlock(out IntPtr lpEnvironment, IntPtr hToken, bool bInherit);

        [DllImport("userenv.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool DestroyEnvironmentBlock(IntPtr lpEnvironment);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool CreateProcessAsUser(
            IntPtr hToken,
            string lpApplicationName,
            string lpCommandLine,
            IntPtr lpProcessAttributes,
            IntPtr lpThreadAttributes,
            bool bInheritHandles,
            uint dwCreationFlags,
            IntPtr lpEnvironment,
            string lpCurrentDirectory,
            ref STARTUPINFO lpStartupInfo,
            out PROCESS_INFORMATION lpProcessInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        #endregion

        /// <summary>
        /// Returns a process that has already been started; the caller owns it and must dispose it.
        /// No window and no shell are used, so fileName must be an executable path rather than a
        /// document.
        /// </summary>
        internal static Process CreateProcess(string fileName, string arguments)
        {
            var startInfo = new ProcessStartInfo
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                FileName = fileName,
                Arguments = arguments
            };

            var process = new Process { StartInfo = startInfo };
            process.Start();

            return process;
        }

        /// <summary>
        /// Throws a Win32Exception, built from the last Win32 error, at the first failing step. The
        /// launched process is not waited on, and its handles are closed straight away, so the
        /// caller gets nothing back to track it with.
        /// </summary>
        internal static void CreateProcessAsUser(string commandLine, uint userSessionId)
        {
            var hUserToken = IntPtr.Zero;
            var hDuplicateToken = IntPtr.Zero;
            var pEnv = IntPtr.Zero;
            var pi = default(PROCESS_INFORMATION);

            try
            {
                // Obtain the access token of the logged-on user
                if (!WTSQueryUserToken(userSessionId, out hUserToken))
                {
                    throw new Win32Exception();
                }

                // A separate primary token with full access is made from the session token and
                // used for both the environment block and the launch.
                if (!DuplicateTokenEx(hUserToken, TOKEN_ALL_ACCESS, IntPtr.Zero, SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation, TOKEN_TYPE.TokenPrimary, out hDuplicateToken))
                {
                    throw new Win32Exception();
                }

                // Passing bInherit false builds the environment only from the user's profile, not
                // from this process's own variables.
                if (!CreateEnvironmentBlock(out pEnv, hDuplicateToken, false))
                {
                    throw new Win32Exception();
                }

                // Naming the interactive window station and desktop lets the new process show UI
                // on the user's screen; cb must be set for Windows to accept the struct.
                var si = new STARTUPINFO
                {
                    cb = Marshal.SizeOf(typeof(STARTUPINFO)),
                    lpDesktop = "winsta0\\default"
                };

                // Create process as user
                if (!CreateProcessAsUser(
                    hDuplicateToken, null, commandLine,
                    IntPtr.Zero, IntPtr.Zero, false, CREATE_UNICODE_ENVIRONMENT,
                    pEnv, null,
                    ref si, out pi))
                {
                    throw new Win32Exception();
                }
            }
            finally
            {
                // Cleanup runs in reverse order of acquisition and checks each handle for zero, so
                // a failure at any step releases only what was actually obtained.
                if (pi.hProcess != IntPtr.Zero)
                {
                    CloseHandle(pi.hProcess);
                }
                if (pi.hThread != IntPtr.Zero)
                {
                    CloseHandle(pi.hThread);
                }

                if (pEnv != IntPtr.Zero)
                {
                    DestroyEnvironmentBlock(pEnv);
                }
                if (hDuplicateToken != IntPtr.Zero)
                {
                    CloseHandle(hDuplicateToken);
                }
                if (hUserToken != IntPtr.Zero)
                {
                    CloseHandle(hUserToken);
                }
            }
        }
    }
}
