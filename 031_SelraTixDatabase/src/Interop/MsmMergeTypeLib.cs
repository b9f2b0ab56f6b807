// COM interop declarations of the merge module object in mergemod.dll (Windows SDK mergemod.h), as
// the type library import would give them; only the members the code calls and those before them
// in vtable order. Windows only.
using System.Collections;
using System.Runtime.InteropServices;

namespace MsmMergeTypeLib
{
    public enum msmErrorType
    {
        msmErrorLanguageUnsupported = 1,
        msmErrorLanguageFailed = 2,
        msmErrorExclusion = 3,
        msmErrorTableMerge = 4,
        msmErrorResequenceMerge = 5,
        msmErrorFileCreate = 6,
        msmErrorDirCreate = 7,
        msmErrorFeatureRequired = 8,
        msmErrorBadNullSubstitution = 9,
        msmErrorBadSubstitutionType = 10,
        msmErrorMissingConfigItem = 11,
        msmErrorBadNullResponse = 12,
        msmErrorDataRequestFailed = 13,
        msmErrorPlatformMismatch = 14,
    }

    [ComImport]
    [Guid("0ADDA827-2C26-11D2-AD65-00A0C9AF11A6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMsmStrings : IEnumerable
    {
        [DispId(0)]
        string this[int item] { get; }

        [DispId(1)]
        int Count { get; }

        [DispId(-4)]
        new IEnumerator GetEnumerator();
    }

    [ComImport]
    [Guid("0ADDA828-2C26-11D2-AD65-00A0C9AF11A6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMsmError
    {
        [DispId(1)]
        msmErrorType Type { get; }

        [DispId(2)]
        string Path { get; }

        [DispId(3)]
        short Language { get; }

        [DispId(4)]
        string DatabaseTable { get; }

        [DispId(5)]
        IMsmStrings DatabaseKeys { get; }

        [DispId(6)]
        string ModuleTable { get; }

        [DispId(7)]
        IMsmStrings ModuleKeys { get; }
    }

    [ComImport]
    [Guid("0ADDA82A-2C26-11D2-AD65-00A0C9AF11A6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMsmErrors : IEnumerable
    {
        [DispId(0)]
        IMsmError this[int item] { get; }

        [DispId(1)]
        int Count { get; }

        [DispId(-4)]
        new IEnumerator GetEnumerator();
    }

    [ComImport]
    [Guid("351A72AB-21CB-47AB-B7AA-C4D7B02EA305")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMsmMerge2
    {
        [DispId(1)]
        void OpenDatabase([MarshalAs(UnmanagedType.BStr)] string path);

        [DispId(2)]
        void OpenModule([MarshalAs(UnmanagedType.BStr)] string path, short language);

        [DispId(3)]
        void CloseDatabase(bool commit);

        [DispId(4)]
        void CloseModule();

        [DispId(5)]
        void OpenLog([MarshalAs(UnmanagedType.BStr)] string path);

        [DispId(6)]
        void CloseLog();

        [DispId(7)]
        void Log([MarshalAs(UnmanagedType.BStr)] string message);

        [DispId(8)]
        IMsmErrors Errors { get; }

        [DispId(9)]
        object Dependencies { get; }

        [DispId(10)]
        void Merge([MarshalAs(UnmanagedType.BStr)] string feature, [MarshalAs(UnmanagedType.BStr)] string redirectDir);
    }
}
