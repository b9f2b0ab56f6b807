using System;
using System.Runtime.InteropServices;
using SelraTix.Commons;

namespace SelraTix.Services
{
    /// <summary>
    /// shlwapi's natural string order, which FileImportService sorts file names with ("file2" before "file10").
    /// Outside Windows there is no shlwapi, and 011's AlphanumericComparer gives the
    /// same digit-aware order.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "StrCmpLogicalW")]
        private static extern int ShlwapiStrCmpLogicalW(string x, string y);

        internal static int StrCmpLogicalW(string x, string y)
        {
            return OperatingSystem.IsWindows() ? ShlwapiStrCmpLogicalW(x, y) : AlphanumericComparer.Default.Compare(x, y);
        }
    }
}
