using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SelraTix.Database
{
    /// <summary>
    /// A native DLL loaded by file name (kernel32 LoadLibrary), such as the COM servers mergemod.dll
    /// and evalcom2.dll. Windows only: elsewhere loading fails with DllNotFoundException.
    /// </summary>
    internal sealed class LibraryModule : IDisposable
    {
        private IntPtr _handle;

        private LibraryModule(IntPtr handle, string fileName)
        {
            _handle = handle;
            FileName = fileName;
        }

        public string FileName { get; }

        internal IntPtr Handle => _handle;

        public static LibraryModule LoadModule(string fileName)
        {
            IntPtr handle = LoadLibrary(fileName);

            if (handle == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "Failed to load library " + fileName + ".");
            }

            return new LibraryModule(handle, fileName);
        }

        public IntPtr GetProcAddress(string procName)
        {
            return GetProcAddress(_handle, procName);
        }

        public void Dispose()
        {
            if (_handle != IntPtr.Zero)
            {
                FreeLibrary(_handle);
                _handle = IntPtr.Zero;
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr hModule);
    }
}
