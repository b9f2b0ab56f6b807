using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// The Windows Script Host shell (COM class WScript.Shell). "new WshShell()" creates
    /// WshShellClass through COM, which exists only on Windows. CreateShortcut opens a .lnk file and
    /// returns its IWshShortcut.
    /// </summary>
    [ComImport]
    [Guid("41904400-BE18-11D3-A28B-00104BD35090")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [CoClass(typeof(WshShellClass))]
    public interface WshShell
    {
        [DispId(1002)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        dynamic CreateShortcut([In, MarshalAs(UnmanagedType.BStr)] string PathLink);
    }

    [ComImport]
    [Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")]
    [ClassInterface(ClassInterfaceType.None)]
    public class WshShellClass
    {
    }
}
