/*
 * COM class-factory interface, used to create COM objects and to keep their server loaded.
 */
using System;
using System.Runtime.InteropServices;

namespace SelraTix.Database
{
    [ComImport]
    [Guid("00000001-0000-0000-c000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IClassFactory
    {
        /// <summary>
        /// The object arrives through the out parameter, typed by the interface id passed in riid.
        /// </summary>
        void CreateInstance([MarshalAs(UnmanagedType.IUnknown)] object pUnkOuter, ref Guid riid,
                            [MarshalAs(UnmanagedType.IUnknown)] out object ppvObject);

        void LockServer(bool fLock);
    }
}
