using System;

namespace Microsoft.Windows.ApplicationModel.WindowsAppRuntime.Common {
    internal class AutoInitialize {
        /// <summary>
        /// Runs once as the module loads, before any other code in it.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void InitializeWindowsAppSDK() {
            Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS.AutoInitialize.AccessWindowsAppSDK();
        }
    }
}

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS {
    internal class AutoInitialize {
        // Ensures Windows App SDK bindings are initialized.
        internal static void AccessWindowsAppSDK() {
            // Tell WindowsAppRuntime.dll where the Windows App SDK is installed.
            Environment.SetEnvironmentVariable("MICROSOFT_WINDOWSAPPRUNTIME_BASE_DIRECTORY", System.AppContext.BaseDirectory);

            // Must come after the variable is set, since the load reads it.
            NativeMethods.WindowsAppRuntime_EnsureIsLoaded();
        }
    }   
}
