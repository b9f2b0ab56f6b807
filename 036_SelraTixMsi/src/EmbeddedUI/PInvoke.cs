/*
 * Declares two user32 imports: one returns the desktop window handle, and the other asks Windows
 * to bring a given window to the front.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace SelraTix.Msi.EmbeddedUI
{
    class PInvoke
    {
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
