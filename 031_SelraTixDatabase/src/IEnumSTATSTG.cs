/*
 * COM enumerator over the elements of a structured storage, as returned by IStorage.EnumElements.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace SelraTix.Database
{
    [ComImport]
    [Guid("0000000d-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IEnumSTATSTG
    {
        /// <summary>
        /// With PreserveSig, Next returns the HRESULT instead of throwing: 0 when all celt items
        /// were fetched and 1 when fewer were, so loops end on a nonzero result.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint Next(uint celt, [Out] [MarshalAs(UnmanagedType.LPArray)] STATSTG[] rgelt, out uint pceltFetched);

        void Skip(uint celt);
        void Reset();

        [return: MarshalAs(UnmanagedType.Interface)]
        IEnumSTATSTG Clone();
    }
}
