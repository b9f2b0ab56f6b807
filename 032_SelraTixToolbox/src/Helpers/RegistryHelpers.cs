using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace SelraTix.Toolbox.Helpers
{
    /// <summary>
    /// Registry reads that the .NET registry API does not offer.
    /// </summary>
    internal static class RegistryHelpers
    {
        /// <summary>
        /// The key's last write time, in local time; null when Windows cannot report it.
        /// </summary>
        internal static DateTime? GetDateModified(SafeRegistryHandle handle)
        {
            int result = RegQueryInfoKey(handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero,
                IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, out long lastWriteTime);
            return result == 0 ? DateTime.FromFileTime(lastWriteTime) : null;
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegQueryInfoKey(SafeRegistryHandle hKey, IntPtr lpClass, IntPtr lpcchClass, IntPtr lpReserved,
            IntPtr lpcSubKeys, IntPtr lpcbMaxSubKeyLen, IntPtr lpcbMaxClassLen, IntPtr lpcValues, IntPtr lpcbMaxValueNameLen,
            IntPtr lpcbMaxValueLen, IntPtr lpcbSecurityDescriptor, out long lpftLastWriteTime);
    }
}
