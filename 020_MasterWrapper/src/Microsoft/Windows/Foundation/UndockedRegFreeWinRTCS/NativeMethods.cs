/*
 * Binds the exact-named Windows App Runtime export that ensures the runtime is loaded, and returns
 * its Int32 result unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS;

internal static class NativeMethods
{
    [DllImport("Microsoft.WindowsAppRuntime.dll", EntryPoint = "WindowsAppRuntime_EnsureIsLoaded", ExactSpelling = true, CharSet = CharSet.Unicode)]
    internal static extern Int32 WindowsAppRuntime_EnsureIsLoaded();
}
