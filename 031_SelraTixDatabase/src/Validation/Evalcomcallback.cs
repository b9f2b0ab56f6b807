/*
 * Native callback signature that receives a status code and text data during evaluation.
 */
using System;
using System.Runtime.InteropServices;

namespace SelraTix.Database.Validation
{
    [return: MarshalAs(UnmanagedType.I4)]
    public delegate int Evalcomcallback(
        [MarshalAs(UnmanagedType.I4)][In] int iStatus,
        [MarshalAs(UnmanagedType.LPWStr)][In] string szwData,
        IntPtr pContext);
}
