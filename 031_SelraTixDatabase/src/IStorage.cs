/*
 * Managed view of the COM structured-storage interface, which holds named streams and nested
 * storages. Because the interface is IUnknown-based, calls go through the vtable in declaration
 * order, so methods must not be reordered, added in between or removed.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace SelraTix.Database
{
    [Guid("0000000b-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IStorage
    {
        /// <summary>
        /// grfMode carries the STGM access and sharing flags; the reserved arguments are passed as
        /// zero.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        IStream CreateStream([MarshalAs(UnmanagedType.LPWStr)]string wcsName, uint grfMode, uint reserved1, uint reserved2);
        [return: MarshalAs(UnmanagedType.Interface)]
        IStream OpenStream([MarshalAs(UnmanagedType.LPWStr)]string wcsName, System.IntPtr reserved1, uint grfMode, uint reserved2);
        [return: MarshalAs(UnmanagedType.Interface)]
        IStorage CreateStorage([MarshalAs(UnmanagedType.LPWStr)]string wcsName, uint grfMode, uint reserved1, uint reserved2);
        /// <summary>
        /// A null snbExclude opens the storage with all its elements.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        IStorage OpenStorage([MarshalAs(UnmanagedType.LPWStr)]string wcsName, System.IntPtr stgPriority, uint grfMode, System.IntPtr snbExclude, uint reserved);
        /// <summary>
        /// Copies this storage's contents into stgDest, leaving out only what the exclude arguments
        /// name.
        /// </summary>
        void CopyTo(uint ciidExclude, System.IntPtr rgiidExclude, System.IntPtr snbExclude, [MarshalAs(UnmanagedType.Interface)]IStorage stgDest);
        void MoveElementTo([MarshalAs(UnmanagedType.LPWStr)]string wcsName, [MarshalAs(UnmanagedType.Interface)]IStorage stgDest, [MarshalAs(UnmanagedType.LPWStr)]string wcsNewName, uint grfFlags);
        /// <summary>
        /// Changes are written only on Commit when the storage was opened in transacted mode;
        /// Revert discards them.
        /// </summary>
        void Commit(uint grfCommitFlags);
        void Revert();
        /// <summary>
        /// Returns an IEnumSTATSTG that walks this storage's direct children.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        IEnumSTATSTG EnumElements(uint reserved1, System.IntPtr reserved2, uint reserved3);
        void DestroyElement([MarshalAs(UnmanagedType.LPWStr)]string wcsName);
        void RenameElement([MarshalAs(UnmanagedType.LPWStr)]string wcsOldName, [MarshalAs(UnmanagedType.LPWStr)]string wcsNewName);
        void SetElementTimes([MarshalAs(UnmanagedType.LPWStr)]string wcsName, ref FILETIME ctime, ref FILETIME atime, ref FILETIME mtime);
        void SetClass(ref System.Guid clsid);
        void SetStateBits(uint grfStateBits, uint grfMask);
        /// <summary>
        /// Fills statstg in place; grfStatFlag chooses whether the element name is returned too.
        /// </summary>
        void Stat(ref STATSTG statstg, uint grfStatFlag);
    }
}
