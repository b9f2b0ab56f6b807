/*
 * Native callback signature that receives one validation message: type, value, description and
 * location.
 */
using System;
using System.Runtime.InteropServices;

namespace SelraTix.Database.Validation
{
    /// <summary>
    /// Parameters and the return value are marshalled as 4-byte ints and UTF-16 strings.
    /// </summary>
    [return: MarshalAs(UnmanagedType.I4)]
    public delegate int DisplayVal(
        IntPtr pContext,
        [MarshalAs(UnmanagedType.I4)][In] int uiType,
        [MarshalAs(UnmanagedType.LPWStr)][In] string szwVal,
        [MarshalAs(UnmanagedType.LPWStr)][In] string szwDescription,
        [MarshalAs(UnmanagedType.LPWStr)][In] string szwLocation);
}
