/*
 * Finds a process's executable path and its parent process id. GetExecutablePath first reads the
 * main module's file name and, on any exception, falls back to opening the process with limited
 * query rights through Interop. GetParentProcessId asks the WMI Win32_Process class instead. Both
 * report failure as a value rather than an exception: an empty string or 0.
 */
using System;
using System.Diagnostics;
using System.Management;
using System.Text;

namespace SelraTix.Msi
{
    public static class ProcessHelpers
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2000:Dispose objects before losing scope")]
        public static string GetExecutablePath(this Process process)
        {
            try
            {
                return process.MainModule.FileName;
            }
            catch
            {
                // The argument is an int, so this resolves to the private overload by process id,
                // not a recursive call.
                return GetExecutablePath(process.Id);
            }
        }

        public static int GetParentProcessId(int id)
        {
            // id is an int, so the interpolated query can only carry a number.
            using (var searcher = new ManagementObjectSearcher($"SELECT ParentProcessId FROM Win32_Process WHERE ProcessId = {id}"))
            using (var processes = searcher.Get())
            {
                if (processes == null)
                {
                    return 0;
                }

                using (var enumerator = processes.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        // Disposes each returned management object; the first one whose
                        // ParentProcessId parses as an int decides the result.
                        using (enumerator.Current)
                        {
                            var process = enumerator.Current;
                            if (process == null)
                            {
                                continue;
                            }

                            string parentProcessId = process["ParentProcessId"]?.ToString();
                            if (parentProcessId != null && int.TryParse(parentProcessId, out int result))
                            {
                                return result;
                            }
                        }
                    }
                }

                return 0;
            }
        }

        private static string GetExecutablePath(int dwProcessId)
        {
            var processImageName = new StringBuilder(1024);

            const int PROCESS_QUERY_LIMITED_INFORMATION = 0x1000;

            IntPtr processHandle = Interop.OpenProcess(PROCESS_QUERY_LIMITED_INFORMATION, false, dwProcessId);
            if (processHandle != IntPtr.Zero)
            {
                try
                {
                    // size is passed with the buffer's 1024-character capacity.
                    int size = processImageName.Capacity;
                    if (Interop.QueryFullProcessImageName(processHandle, 0, processImageName, out size))
                    {
                        return processImageName.ToString();
                    }
                }
                finally
                {
                    // The handle is released whether or not the query succeeds.
                    Interop.CloseHandle(processHandle);
                }
            }

            return string.Empty;
        }
    }
}
