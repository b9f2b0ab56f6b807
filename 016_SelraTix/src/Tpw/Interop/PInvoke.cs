using System.Runtime.InteropServices;

namespace SelraTix.Tpw.Interop
{
    /// <summary>
    /// The array returned by CommandLineToArgvW must be released with LocalFree.
    /// </summary>
    public class PInvoke
    {
        // Converts the single string into an array of strings 
        [DllImport("shell32.dll", SetLastError = true)]
        public static extern System.IntPtr CommandLineToArgvW(
            [MarshalAs(UnmanagedType.LPWStr)] string lpCmdLine, out int pNumArgs);

        // Frees the memory allocated for the array of strings 
        [DllImport("kernel32.dll")]
        public static extern System.IntPtr LocalFree(System.IntPtr hMem);

        /// <summary>
        /// Digit runs compare by numeric value, so "file2" sorts before "file10".
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern int StrCmpLogicalW(string x, string y);
    }
}
