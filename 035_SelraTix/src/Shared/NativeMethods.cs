using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace SelraTix.Shared
{
	/// <summary>
	/// P/Invoke declarations for the Windows API.
	/// </summary>
	internal static class NativeMethods
	{
		/// <summary>
		/// Returns a pseudo-handle for the current process, which does not need to be closed.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]

		public static extern IntPtr GetCurrentProcess();

		/// <summary>
		/// Maps a drive name such as "C:" to its device path; returns the number of characters
		/// written, 0 on failure.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		[SuppressUnmanagedCodeSecurity]
		public static extern int QueryDosDevice(string lpDeviceName, StringBuilder lpTargetPath, int ucchMax);

		/// <summary>
		/// Gives the device-form path of the file mapped at the address lpv; nSize is the buffer
		/// size in characters.
		/// </summary>
		[DllImport("psapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		[SuppressUnmanagedCodeSecurity]
		public static extern int GetMappedFileName(IntPtr hProcess, IntPtr lpv, StringBuilder lpFilename, int nSize);

		[DllImport("shlwapi.dll", CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "StrCmpLogicalW")]
		[SuppressUnmanagedCodeSecurity]
		private static extern int ShlwapiStrCmpLogicalW(string x, string y);

		/// <summary>
		/// Compares as Explorer sorts names (digits by number: "Row2" before "Row10"); shlwapi exists
		/// on Windows only, elsewhere the same order comes from the alphanumeric comparer.
		/// </summary>
		public static int StrCmpLogicalW(string x, string y)
		{
			return OperatingSystem.IsWindows() ? ShlwapiStrCmpLogicalW(x, y) : SelraTix.Commons.AlphanumericComparer.Default.Compare(x, y);
		}

	}
}
