/*
 * Windows Installer custom actions that find or kill running processes whose name or full
 * executable path matches any of a set of '|'-separated patterns. Both public actions read their
 * patterns from a session property of their own name, split them, walk every process on the
 * machine, resolve each image path through the kernel32 calls and test both strings with IsMatch.
 * DetectRunningProcesses only reports what it finds, while StopRunningProcesses kills each match
 * and waits for it to exit. The class keeps no state between calls, so the actions can run in
 * either order.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace SelraTix.CustomActions
{
    public class CustomAction
    {
        /// <summary>
        /// These kernel32 imports are used only by GetExecutablePath, which opens a process handle,
        /// reads its image name and closes the handle again.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern bool QueryFullProcessImageName([In] IntPtr hprocess, [In] int dwFlags, [Out] StringBuilder lpExeName, out int size);

        [DllImport("kernel32.dll")]
        static extern IntPtr OpenProcess(int dwDesiredAccess, bool bInheritHandle, int dwProcessId);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool CloseHandle(IntPtr hHandle);

        /// <summary>
        /// Custom action DetectRunningProcesses.
        /// </summary>
        /// <param name="session"></param>
        /// <returns>Returns Failure if no args are given or if processes are found during a silent installation, otherwise Success</returns>
        [CustomAction]
        public static ActionResult DetectRunningProcesses(Session session)
        {
            session.Log("Begin MP_DetectRunningProcesses");
            // The property text is parsed as CustomActionData and turned back into a string before
            // it is split on '|'.
            var actionData = new CustomActionData(session["MP_DetectRunningProcesses"]);
            string arg = actionData.ToString();
            session.Log($"Args: {arg}");

            // Empty entries are dropped, so "a||b" gives two patterns and a value of just "|"
            // gives none, which makes the action fail.
            var args = arg.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length == 0)
            {
                session.Log("Empty args. Please provide args for this custom action in following format: arg1|arg2|arg3");
                return ActionResult.Failure;
            }

            List<string> foundProcesses = new List<string>();

            if (args.Length > 0)
            {
                // Each Process object is disposed after its checks so handles do not pile up
                // across the whole process list.
                foreach (Process process in Process.GetProcesses())
                {
                    using (process)
                    {
                        var processName = process.ProcessName;
                        var processPath = GetExecutablePath(process.Id);
                        foreach (var pattern in args)
                        {
                            if (IsMatch(processName, pattern) || IsMatch(processPath, pattern))
                            {
                                session.Log($"Running process detected: {processName} | {process.Id}");
                                foundProcesses.Add(process.Id.ToString());
                            }
                        }
                    }
                }
            }

            if (foundProcesses.Count > 0)
            {
                // UILevel 2 is the Windows Installer no-UI level. An embedded UI can still show
                // the process list, so only a truly silent run fails here.
                if (session["UILevel"] == "2" && session["MSICLIENTUSESEMBEDDEDUI"] != "1")
                {
                    session.Log($"Failing silent installation due to detected running processes.");
                    return ActionResult.Failure;
                }

                // Field 0 holds the text "FilesInUse", and the fields from 1 hold the matches. For
                // PIDs 100 and 200, fields 1 and 2 are "PID=100" and "PID=200".
                using (Record record = new Record(foundProcesses.Count + 1))
                {
                    record[0] = InstallMessage.FilesInUse.ToString();
                    int index = 1;
                    foreach (var processId in foundProcesses)
                    {
                        record[index] = $"PID={processId}";
                        index++;
                    }
                    session.Message(InstallMessage.Info, record);
                }
            }

            session.Log("End MP_DetectRunningProcesses");
            return ActionResult.Success;
        }

        /// <summary>
        /// Stops running processes
        /// </summary>
        /// <param name="session"></param>
        /// <returns>Returns Failure if no args are given, otherwise Success</returns>
        [CustomAction]
        public static ActionResult StopRunningProcesses(Session session)
        {
            session.Log("Begin MP_StopRunningProcesses");
            var actionData = new CustomActionData(session["MP_StopRunningProcesses"]);
            string arg = actionData.ToString();
            session.Log($"Args: {arg}");

            var args = arg.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length == 0)
            {
                session.Log("Empty args. Please provide args for this custom action in following format: arg1|arg2|arg3");
                return ActionResult.Failure;
            }

            if (args.Length > 0)
            {
                foreach (Process process in Process.GetProcesses())
                {
                    using (process)
                    {
                        var processName = process.ProcessName;
                        var processPath = GetExecutablePath(process.Id);
                        foreach (var pattern in args)
                        {
                            // A match on either the short name or the full path is enough. With an
                            // unanchored pattern, "note" matches "notepad".
                            if (IsMatch(processName, pattern) || IsMatch(processPath, pattern))
                            {
                                session.Log($"Stopping process: {processName} | {process.Id}");
                                try
                                {
                                    process.Kill();
                                    // WaitForExit has no timeout, so the action blocks until the
                                    // killed process is gone.
                                    process.WaitForExit();
                                    session.Log($"Process stopped: {processName} | {process.Id}");
                                }
                                catch (Exception ex)
                                {
                                    // A failed kill is only logged, and the action still returns
                                    // Success.
                                    session.Log($"Could not stop process: {processName} | {process.Id} | {ex.Message}");
                                }
                                // The loop stops after the first matching pattern, so each process
                                // is killed at most once.
                                break;
                            }
                        }
                    }
                }
            }

            session.Log("End MP_StopRunningProcesses");
            return ActionResult.Success;
        }

        /// <summary>
        /// The pattern is tried as a case-insensitive regular expression. If it is not valid regex
        /// syntax, such as "app++", it is escaped and matched as a literal substring instead.
        /// </summary>
        static bool IsMatch(string value, string pattern)
        {
            try
            {
                return Regex.IsMatch(value, pattern, RegexOptions.IgnoreCase);
            }
            catch
            {
                return Regex.IsMatch(value, Regex.Escape(pattern), RegexOptions.IgnoreCase);
            }
        }

        static string GetExecutablePath(int dwProcessId)
        {
            // kernel32 exists on Windows only; elsewhere no path can be read, as when OpenProcess fails below.
            if (!OperatingSystem.IsWindows())
            {
                return string.Empty;
            }
            // The path buffer holds up to 1024 characters.
            var path = new StringBuilder(1024);
            var hprocess = OpenProcess(0x1000, false, dwProcessId);
            if (hprocess != IntPtr.Zero)
            {
                try
                {
                    int size = path.Capacity;
                    // Flag 0 asks for the Win32 path form rather than the native device form.
                    if (QueryFullProcessImageName(hprocess, 0, path, out size))
                    {
                        return path.ToString();
                    }
                }
                finally
                {
                    // The handle is closed in finally whether or not the query succeeds.
                    CloseHandle(hprocess);
                }
            }
            // An empty path is still passed to IsMatch, so a pattern that matches empty text, such
            // as ".*", matches through the path.
            return string.Empty;
        }
    }
}
