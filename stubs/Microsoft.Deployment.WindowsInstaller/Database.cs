// Stands in for WiX DTF's Database (Microsoft.Deployment.WindowsInstaller), which is not served on NuGet.
// Real work over libmsi (open, SQL, import/export, commit, transforms, merge); code page via _ForceCodepage
// as DTF does it. Generating a transform is not in libmsi and is not available here.
namespace Microsoft.Deployment.WindowsInstaller
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    public enum DatabaseOpenMode
    {
        ReadOnly = 0,
        Transact = 1,
        Create = 3,
    }

    [Flags]
    public enum TransformErrors
    {
        None = 0,
        AddExistingRow = 0x0001,
        DelMissingRow = 0x0002,
        AddExistingTable = 0x0004,
        DelMissingTable = 0x0008,
        UpdateMissingRow = 0x0010,
        ChangeCodePage = 0x0020,
    }

    [Flags]
    public enum TransformValidations
    {
        None = 0,
    }

    public class Database : IDisposable
    {
        private IntPtr _handle;
        private SummaryInfo _summaryInfo;

        public Database(string filePath, DatabaseOpenMode mode)
        {
            uint flags = mode == DatabaseOpenMode.ReadOnly ? Native.FlagReadOnly
                : mode == DatabaseOpenMode.Create ? Native.FlagCreate
                : Native.FlagTransact;
            _handle = Native.libmsi_database_new(filePath, flags, null, out IntPtr error);
            Native.Check(error, "Opening database '" + filePath + "'");
            if (_handle == IntPtr.Zero)
            {
                throw new InstallerException("Opening database '" + filePath + "' failed.", 1619);
            }
            FilePath = filePath;
            OpenMode = mode;
        }

        public string FilePath { get; }

        public DatabaseOpenMode OpenMode { get; }

        public bool IsClosed => _handle == IntPtr.Zero;

        internal IntPtr Handle
        {
            get
            {
                if (_handle == IntPtr.Zero)
                {
                    throw new InvalidOperationException("The database is closed.");
                }
                return _handle;
            }
        }

        /// <summary>The tables listed in _Tables.</summary>
        public TableCollection Tables
        {
            get
            {
                var tables = new List<TableInfo>();
                using View view = OpenView("SELECT `Name` FROM `_Tables`");
                view.Execute();
                for (Record rec = view.Fetch(); rec != null; rec = view.Fetch())
                {
                    tables.Add(new TableInfo(this, rec.GetString(1)));
                    rec.Close();
                }
                return new TableCollection(tables);
            }
        }

        /// <summary>The summary information stream; written with the next Commit.</summary>
        public SummaryInfo SummaryInfo
        {
            get
            {
                if (_summaryInfo == null || _summaryInfo.IsClosed)
                {
                    _summaryInfo = new SummaryInfo(this, OpenMode != DatabaseOpenMode.ReadOnly);
                }
                return _summaryInfo;
            }
        }

        /// <summary>The database code page, read and set through the _ForceCodepage pseudo-table.</summary>
        public int CodePage
        {
            get
            {
                string tempFile = Path.GetTempFileName();
                try
                {
                    Export("_ForceCodepage", tempFile);
                    string[] lines = File.ReadAllLines(tempFile);
                    return int.Parse(lines[2].Split('\t')[0], CultureInfo.InvariantCulture);
                }
                finally
                {
                    File.Delete(tempFile);
                }
            }
            set
            {
                string tempFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(tempFile);
                string idt = Path.Combine(tempFile, "_ForceCodepage.idt");
                try
                {
                    File.WriteAllText(idt, "\r\n\r\n" + value.ToString(CultureInfo.InvariantCulture) + "\t_ForceCodepage\r\n");
                    Import(idt);
                }
                finally
                {
                    Directory.Delete(tempFile, true);
                }
            }
        }

        public View OpenView(string sql)
        {
            return new View(this, sql);
        }

        public void Execute(string sql)
        {
            Execute(sql, null);
        }

        /// <summary>Runs a statement; the record's fields fill its ? parameters in order.</summary>
        public void Execute(string sql, Record record)
        {
            using View view = OpenView(sql);
            view.Execute(record);
        }

        public Record CreateRecord(int fieldCount)
        {
            return new Record(fieldCount);
        }

        /// <summary>libmsi lists no keys for the system tables; these are their keys in Windows Installer's schema.</summary>
        private static readonly Dictionary<string, string[]> SystemTableKeys = new Dictionary<string, string[]>
        {
            ["_Tables"] = new[] { "Name" },
            ["_Columns"] = new[] { "Table", "Number" },
            ["_Streams"] = new[] { "Name" },
            ["_Storages"] = new[] { "Name" },
        };

        /// <summary>Returns the primary key column names of a table.</summary>
        internal List<string> GetPrimaryKeys(string table)
        {
            IntPtr rec = Native.libmsi_database_get_primary_keys(Handle, table, out IntPtr error);
            Native.Check(error, "Reading the primary keys of '" + table + "'");
            var keys = new List<string>();
            if (rec != IntPtr.Zero)
            {
                using var keyRecord = new Record(rec, null);
                for (int i = 1; i <= keyRecord.FieldCount; i++)
                {
                    keys.Add(keyRecord.GetString(i));
                }
            }
            if (keys.Count == 0 && SystemTableKeys.TryGetValue(table, out string[] systemKeys))
            {
                keys.AddRange(systemKeys);
            }
            return keys;
        }

        /// <summary>Imports a table from an .idt file; stream files are read from the folder &lt;table&gt; beside it.</summary>
        public void Import(string filePath)
        {
            string fullPath = Path.GetFullPath(filePath);
            InFolder(Path.GetDirectoryName(fullPath), () =>
            {
                bool ok = Native.libmsi_database_import(Handle, fullPath, out IntPtr error);
                Native.Check(ok, error, "Importing '" + filePath + "'");
            });
        }

        /// <summary>Exports a table to an .idt file; stream data goes to files in the folder &lt;table&gt; beside it.</summary>
        public void Export(string table, string exportFilePath)
        {
            string fullPath = Path.GetFullPath(exportFilePath);
            using (var file = new FileStream(fullPath, FileMode.Create, FileAccess.Write))
            {
                int fd = (int)file.SafeFileHandle.DangerousGetHandle();
                InFolder(Path.GetDirectoryName(fullPath), () =>
                {
                    bool ok = Native.libmsi_database_export(Handle, table, fd, out IntPtr error);
                    Native.Check(ok, error, "Exporting table '" + table + "'");
                });
            }
        }

        /// <summary>Applies a transform; libmsi takes no error conditions to suppress, so that argument is not used.</summary>
        public void ApplyTransform(string transformFile, TransformErrors errorConditionsToSuppress)
        {
            bool ok = Native.libmsi_database_apply_transform(Handle, transformFile, out IntPtr error);
            Native.Check(ok, error, "Applying transform '" + transformFile + "'");
        }

        public bool GenerateTransform(Database referenceDatabase, string transformFile)
        {
            throw new NotSupportedException("Generating a transform is not available here: libmsi (msitools) cannot write transforms and Windows Installer is not on this machine.");
        }

        public void CreateTransformSummaryInfo(Database referenceDatabase, string transformFile, TransformErrors errors, TransformValidations validations)
        {
            throw new NotSupportedException("Writing a transform's summary information is not available here: libmsi (msitools) cannot write transforms and Windows Installer is not on this machine.");
        }

        /// <summary>Merges the other database's tables into this one.</summary>
        public void Merge(Database otherDatabase)
        {
            bool ok = Native.libmsi_database_merge(Handle, otherDatabase.Handle, null, out IntPtr error);
            Native.Check(ok, error, "Merging '" + otherDatabase.FilePath + "'");
        }

        /// <summary>Writes the summary information and all changes to the file.</summary>
        public void Commit()
        {
            if (_summaryInfo != null && !_summaryInfo.IsClosed)
            {
                _summaryInfo.Persist();
                _summaryInfo.Close();
                _summaryInfo = null;
            }
            if (OpenMode == DatabaseOpenMode.ReadOnly)
            {
                return;
            }
            bool ok = Native.libmsi_database_commit(Handle, out IntPtr error);
            Native.Check(ok, error, "Committing '" + FilePath + "'");
        }

        /// <summary>Closes the database; changes not committed are lost.</summary>
        public void Close()
        {
            if (_handle != IntPtr.Zero)
            {
                _summaryInfo?.Close();
                _summaryInfo = null;
                Native.g_object_unref(_handle);
                _handle = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>libmsi reads and writes an .idt's stream files relative to the working directory.</summary>
        private static void InFolder(string folder, Action action)
        {
            lock (typeof(Database))
            {
                string previous = Environment.CurrentDirectory;
                Environment.CurrentDirectory = folder;
                try
                {
                    action();
                }
                finally
                {
                    Environment.CurrentDirectory = previous;
                }
            }
        }
    }
}
