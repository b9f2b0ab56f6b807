/*
 * Looks up a process's executable path and its parent process id on Windows. GetExecutablePath
 * reads the main module first; if that throws, it falls back to opening the process with limited
 * query rights and asking for its full image name. GetParentProcessId queries WMI's Win32_Process
 * class.
 */
using System;
using System.Diagnostics;
using System.Management;
using System.Text;

namespace SelraTix.Msi {
	public static class ProcessHelpers {
		public static string GetExecutablePath(this Process process) {
			try {
				return process.MainModule.FileName;
			} catch {
				return GetExecutablePath(process.Id);
			}
		}

		public static int GetParentProcessId(int id) {
			// id is an int, so only digits and a sign can reach the WQL text.
			using (var searcher = new ManagementObjectSearcher($"SELECT ParentProcessId FROM Win32_Process WHERE ProcessId = {id}")) {
				using (var valueCollection = searcher.Get()) {
					if (valueCollection is null) {
						return 0;
					}

					foreach (ManagementBaseObject managementObject in valueCollection) {
						using (managementObject) {

							if (managementObject is null) {
								continue;
							}

							var parentId = managementObject["ParentProcessId"]?.ToString();
							if (parentId != null && int.TryParse(parentId, out var result)) {
								return result;
							}
						}
					}

					// 0 is returned when no process matches or the value does not parse.
					return 0;
				}
			}
		}

		/// <summary>
		/// Returns an empty string when the process cannot be opened or the name query fails; an
		/// opened handle is closed in every case.
		/// </summary>
		private static string GetExecutablePath(int dwProcessId) {
			var MAX_SIZE = 1024;
			var exeNameBuilder = new StringBuilder(MAX_SIZE);
			var hprocess = Interop.OpenProcess(Interop.PROCESS_QUERY_LIMITED_INFORMATION, false, dwProcessId);

			if (hprocess != IntPtr.Zero) {
				try {
					var size = exeNameBuilder.Capacity;
					if (Interop.QueryFullProcessImageName(hprocess, 0, exeNameBuilder, out size)) {
						return exeNameBuilder.ToString();
					}
				}
				finally {
					Interop.CloseHandle(hprocess);
				}
			}
			return string.Empty;
		}
	}
}
