using System;
using System.Runtime.InteropServices;

namespace SelraTix.Database.Validation
{
    /// <summary>
    /// The ICE validation interface of evalcom2.dll (Windows SDK evalcom2.h), in vtable order.
    /// Windows only.
    /// </summary>
    [ComImport]
    [Guid("E482E5C6-E31E-4143-A2E6-DBC3D8E4B8D3")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IValidate
    {
        void OpenDatabase([MarshalAs(UnmanagedType.LPWStr)] string szDatabase);

        void OpenCUB([MarshalAs(UnmanagedType.LPWStr)] string szCUBFile);

        void CloseDatabase();

        void CloseCUB();

        void SetDisplay([MarshalAs(UnmanagedType.FunctionPtr)] DisplayVal pDisplayFunction, IntPtr pContext = default);

        void SetStatus([MarshalAs(UnmanagedType.FunctionPtr)] Evalcomcallback pStatusFunction, IntPtr pContext = default);

        /// <summary>
        /// null runs every ICE of the open CUB files; otherwise a colon-separated list of ICE names.
        /// </summary>
        void Validate([MarshalAs(UnmanagedType.LPWStr)] string wzICEs);
    }
}
