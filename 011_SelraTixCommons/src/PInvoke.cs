using System;
using System.Runtime.InteropServices;

namespace SelraTix.Commons;

/// <summary>
/// The two Win32 functions CommandLineToArg calls, declared as the CsWin32 generator would have
/// (the generator is not available here). Windows only.
/// </summary>
internal static class PInvoke
{
    [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern IntPtr CommandLineToArgvW(string lpCmdLine, out int pNumArgs);

    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern IntPtr LocalFree(IntPtr hMem);
}
