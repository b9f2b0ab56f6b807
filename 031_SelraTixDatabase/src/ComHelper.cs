using System;
using System.Runtime.InteropServices;

namespace SelraTix.Database
{
    /// <summary>
    /// Creates a COM object straight from a loaded server DLL (DllGetClassObject, then
    /// IClassFactory.CreateInstance), without registration. Windows only.
    /// </summary>
    internal static class ComHelper
    {
        private static readonly Guid IClassFactoryGuid = new Guid("00000001-0000-0000-c000-000000000046");
        private static readonly Guid IUnknownGuid = new Guid("00000000-0000-0000-c000-000000000046");

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int DllGetClassObject(ref Guid clsid, ref Guid iid, [MarshalAs(UnmanagedType.IUnknown)] out object classFactory);

        internal static object CreateInstance(LibraryModule libraryModule, Guid clsid)
        {
            IntPtr procAddress = libraryModule.GetProcAddress("DllGetClassObject");

            if (procAddress == IntPtr.Zero)
            {
                throw new EntryPointNotFoundException(libraryModule.FileName + " does not export DllGetClassObject.");
            }

            var dllGetClassObject = Marshal.GetDelegateForFunctionPointer<DllGetClassObject>(procAddress);
            Guid classFactoryGuid = IClassFactoryGuid;
            int hr = dllGetClassObject(ref clsid, ref classFactoryGuid, out object classFactoryObject);

            if (hr != 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }

            var classFactory = (IClassFactory)classFactoryObject;
            Guid unknownGuid = IUnknownGuid;
            classFactory.CreateInstance(null, ref unknownGuid, out object instance);

            return instance;
        }
    }
}
