// Stands in for WiX DTF's SummaryInfo (Microsoft.Deployment.WindowsInstaller), which is not served on NuGet.
// Real work over libmsi's summary information calls; times are FILETIMEs in local time as Windows Installer keeps them.
namespace Microsoft.Deployment.WindowsInstaller
{
    using System;
    using System.Runtime.InteropServices;

    public class SummaryInfo : IDisposable
    {
        private const int PropCodePage = 1, PropTitle = 2, PropSubject = 3, PropAuthor = 4, PropKeywords = 5,
            PropComments = 6, PropTemplate = 7, PropLastAuthor = 8, PropRevision = 9, PropLastPrinted = 11,
            PropCreated = 12, PropLastSaved = 13, PropPageCount = 14, PropWordCount = 15, PropCharCount = 16,
            PropAppName = 18, PropSecurity = 19;
        private const int TypeEmpty = 0;

        private IntPtr _handle;
        private Database _ownDatabase;
        private readonly Database _database;

        /// <summary>Opens the summary information of a package, patch or transform file.</summary>
        public SummaryInfo(string packagePath, bool enableWrite)
        {
            _ownDatabase = new Database(packagePath, enableWrite ? DatabaseOpenMode.Transact : DatabaseOpenMode.ReadOnly);
            _database = _ownDatabase;
            Open(enableWrite);
        }

        internal SummaryInfo(Database database, bool enableWrite)
        {
            _database = database;
            Open(enableWrite);
        }

        public bool IsClosed => _handle == IntPtr.Zero;

        public string Title { get => GetString(PropTitle); set => SetString(PropTitle, value); }
        public string Subject { get => GetString(PropSubject); set => SetString(PropSubject, value); }
        public string Author { get => GetString(PropAuthor); set => SetString(PropAuthor, value); }
        public string Keywords { get => GetString(PropKeywords); set => SetString(PropKeywords, value); }
        public string Comments { get => GetString(PropComments); set => SetString(PropComments, value); }
        public string Template { get => GetString(PropTemplate); set => SetString(PropTemplate, value); }
        public string LastSavedBy { get => GetString(PropLastAuthor); set => SetString(PropLastAuthor, value); }
        public string RevisionNumber { get => GetString(PropRevision); set => SetString(PropRevision, value); }
        public string CreatingApp { get => GetString(PropAppName); set => SetString(PropAppName, value); }
        public DateTime LastPrintTime { get => GetTime(PropLastPrinted); set => SetTime(PropLastPrinted, value); }
        public DateTime CreateTime { get => GetTime(PropCreated); set => SetTime(PropCreated, value); }
        public DateTime LastSaveTime { get => GetTime(PropLastSaved); set => SetTime(PropLastSaved, value); }
        public short CodePage { get => (short)GetInt(PropCodePage); set => SetInt(PropCodePage, value); }
        public int PageCount { get => GetInt(PropPageCount); set => SetInt(PropPageCount, value); }
        public int WordCount { get => GetInt(PropWordCount); set => SetInt(PropWordCount, value); }
        public int CharacterCount { get => GetInt(PropCharCount); set => SetInt(PropCharCount, value); }
        public int Security { get => GetInt(PropSecurity); set => SetInt(PropSecurity, value); }

        /// <summary>Writes the properties into the database; a summary opened from a file is committed to it too.</summary>
        public void Persist()
        {
            bool ok = Native.libmsi_summary_info_persist(Handle, out IntPtr error);
            Native.Check(ok, error, "Writing summary information");
            if (_ownDatabase != null && _ownDatabase.OpenMode != DatabaseOpenMode.ReadOnly)
            {
                _ownDatabase.Commit();
            }
        }

        public void Close()
        {
            if (_handle != IntPtr.Zero)
            {
                Native.g_object_unref(_handle);
                _handle = IntPtr.Zero;
            }
            _ownDatabase?.Close();
            _ownDatabase = null;
        }

        public void Dispose()
        {
            Close();
        }

        private IntPtr Handle
        {
            get
            {
                if (_handle == IntPtr.Zero)
                {
                    throw new InvalidOperationException("The summary information is closed.");
                }
                return _handle;
            }
        }

        private void Open(bool enableWrite)
        {
            _handle = Native.libmsi_summary_info_new(_database.Handle, enableWrite ? 20u : 0u, out IntPtr error);
            Native.Check(error, "Reading summary information of '" + _database.FilePath + "'");
        }

        private bool IsEmpty(int prop)
        {
            int type = Native.libmsi_summary_info_get_property_type(Handle, prop, out IntPtr error);
            Native.Check(error, "Reading summary information");
            return type == TypeEmpty;
        }

        private string GetString(int prop)
        {
            if (IsEmpty(prop))
            {
                return string.Empty;
            }
            IntPtr s = Native.libmsi_summary_info_get_string(Handle, prop, out IntPtr error);
            Native.Check(error, "Reading summary information");
            return Marshal.PtrToStringUTF8(s) ?? string.Empty;
        }

        private void SetString(int prop, string value)
        {
            bool ok = Native.libmsi_summary_info_set_string(Handle, prop, value ?? string.Empty, out IntPtr error);
            Native.Check(ok, error, "Writing summary information");
        }

        private int GetInt(int prop)
        {
            if (IsEmpty(prop))
            {
                return 0;
            }
            int value = Native.libmsi_summary_info_get_int(Handle, prop, out IntPtr error);
            Native.Check(error, "Reading summary information");
            return value;
        }

        private void SetInt(int prop, int value)
        {
            bool ok = Native.libmsi_summary_info_set_int(Handle, prop, value, out IntPtr error);
            Native.Check(ok, error, "Writing summary information");
        }

        private DateTime GetTime(int prop)
        {
            if (IsEmpty(prop))
            {
                return DateTime.MinValue;
            }
            ulong value = Native.libmsi_summary_info_get_filetime(Handle, prop, out IntPtr error);
            Native.Check(error, "Reading summary information");
            return DateTime.FromFileTime((long)value);
        }

        private void SetTime(int prop, DateTime value)
        {
            bool ok = Native.libmsi_summary_info_set_filetime(Handle, prop, (ulong)value.ToFileTime(), out IntPtr error);
            Native.Check(ok, error, "Writing summary information");
        }
    }
}
