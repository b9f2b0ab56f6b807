/*
 * Holds the binary value of one stream cell in an MSI table row and moves it between the caller, a
 * temporary file and the database. While the row or its table is not yet in the database, the
 * setter keeps the data under a file path and the getter reopens that file. Once both are in the
 * database, the getter reads the cell with a SELECT keyed on the row's primary key columns, and
 * the setter writes it with a matching UPDATE. Rows of the _Storages table are read instead by
 * copying the named sub-storage into a temporary compound file. ClearTempStream drops the pending
 * path once it is no longer read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database.Events;
using Microsoft.Deployment.WindowsInstaller;
using Database = Microsoft.Deployment.WindowsInstaller.Database;
using File = System.IO.File;

namespace SelraTix.Database
{
    public class MsiStreamDataObject : MsiDataObject
    {

        /// <summary>
        /// Path of the pending data for a row not yet in the database: either a temp file made by
        /// the setter or the caller's own file path. It is null after ClearTempStream.
        /// </summary>
        private string _filePath;

        internal MsiStreamDataObject(MsiDataColumn column, MsiDataRow row) : base(column, row)
        {
        }

        /// <summary>
        /// Each get hands back a new stream, or null when there is no data, and the caller must
        /// dispose it.
        /// </summary>
        public override object Value
        {
            get
            {
                // Pending rows are read from _filePath because the database holds nothing for them
                // yet.
                if (!Row.AddedToTable || !Table.AddedToDatabase)
                {
                    if (_filePath.IsNotEmpty())
                    {
                        return File.OpenRead(_filePath);
                    }

                    return null;
                }

                return GetStream();
            }
            set
            {
                ValidateNull(value);

                if (value is Stream)
                {
                    // An added row of a table in the database is written straight through. A pending
                    // row gets its own copy in a new temp file, so the caller may close its stream
                    // afterwards. Copying starts at the stream's current position.
                    if (Row.AddedToTable && Table.AddedToDatabase)
                    {
                        SetStream(Table.TableName, (Stream)value);
                        // Only writes that go straight to the database publish a row change; the
                        // pending branch publishes nothing.
                        DependencyManager.Find<ApplicationEventManager>()?.PublishEvent(new RowModifiedEvent(this));
                    }
                    else
                    {
                        _filePath = AppTempDirManager.GetTempFilePath();
                        using (var fs = File.Create(_filePath))
                        {
                            ((Stream)value).CopyTo(fs);
                        }
                    }
                }
                else if (value is byte[])
                {
                    // The array is wrapped in a MemoryStream so both branches follow the same
                    // write and copy steps as the Stream case.
                    using (MemoryStream memoryStream = new MemoryStream((byte[])value))
                    {
                        if (Row.AddedToTable && Table.AddedToDatabase)
                        {
                            SetStream(Table.TableName, memoryStream);
                            DependencyManager.Find<ApplicationEventManager>()?.PublishEvent(new RowModifiedEvent(this));
                        }
                        else
                        {
                            _filePath = AppTempDirManager.GetTempFilePath();
                            using (var fs = File.Create(_filePath))
                            {
                                memoryStream.CopyTo(fs);
                            }
                        }
                    }
                }
                else if (value is string && File.Exists((value).SafeToString()))
                {
                    if (Row.AddedToTable && Table.AddedToDatabase)
                    {
                        using (var fs = File.OpenRead((value).SafeToString()))
                        {
                            SetStream(Table.TableName, fs);
                            DependencyManager.Find<ApplicationEventManager>()?.PublishEvent(new RowModifiedEvent(this));
                        }
                    }
                    else
                    {
                        // The caller's file is kept by path, not copied, so it must still exist
                        // when the value is read or written later. ClearTempStream will not delete
                        // it unless it lies in the app temp directory.
                        _filePath = (value).SafeToString();
                    }
                }
                else
                {
                    throw new NotSupportedException("MsiStreamDataObject only supports Stream objects or filePaths");
                }
            }
        }

        /// <summary>
        /// Deletes only files that are inside the app temp directory and outside the clipboard temp
        /// directory, so caller-supplied paths are left alone. The finally block resets the path
        /// even if the delete throws.
        /// </summary>
        internal void ClearTempStream()
        {
            try
            {
                if (File.Exists(_filePath) && AppTempDirManager.IsTempDir(_filePath) && !AppTempDirManager.IsClipboardTempDir(_filePath))
                {
                    File.Delete(_filePath);
                }
            }
            finally
            {
                _filePath = null;
            }
        }

        /// <summary>
        /// Reads the live value from the database; the caller owns the returned stream.
        /// </summary>
        private Stream GetStream()
        {
            if ("_Storages".Equals(Table.TableName))
            {
                return ReadFromStorage();
            }

            var whereValues = new List<string>();
            // The query's ? placeholders are bound in whereValues order, so the list is filled
            // while the query text is built.
            var view = Database.WritableDatabase.OpenView(CreateFetchQuery(whereValues));
            if (whereValues.Count == 0)
            {
                view.Execute();
            }
            else
            {
                using (var whereRecord = new Record(whereValues.Count))
                {
                    SetWhereValues(whereRecord, 1, whereValues);
                    view.Execute(whereRecord);
                }
            }

            var record = view.Fetch();
            // With no record or no stream, everything opened here is closed and null is returned.
            if (record == null)
            {
                view.Close();
                return null;
            }
            var stream = record.GetStream(1);
            if (stream == null)
            {
                record.Close();
                view.Close();
                return null;
            }
            // The view and record are not closed here; they are handed to MsiStream together with
            // the stream.
            return new MsiStream(view, record, stream);
        }

        /// <summary>
        /// Writes the stream with an UPDATE whose field 1 is the stream and whose fields 2 onward
        /// are the string key values. That is why SetWhereValues starts at 2 here and at 1 in
        /// GetStream.
        /// </summary>
        private void SetStream(string tableName, Stream stream)
        {
            var whereValues = new List<string>();
            string sql = "UPDATE `" + tableName + "` SET `" + Column.ColumnName + "` = ?" + CreateWhereStatement(whereValues);
            var record = new Record(1 + whereValues.Count);
            record.SetStream(1, stream);
            SetWhereValues(record, 2, whereValues);
            Database.WritableDatabase.Execute(sql, record);
            record.Close();
            Database.DatabaseModified();

            // Stream column data is listed in the _Streams system table, so its cached copy is
            // refreshed and its listeners are notified, unless _Streams is itself the table being
            // written.
            if (!"_Streams".Equals(tableName))
            {
                Database.RefreshTableByName("_Streams");
                DependencyManager.Find<ApplicationEventManager>()?.PublishEvent(new TableModifiedEvent(Database.FindTable("_Streams")));
            }
        }

        private string CreateFetchQuery(List<string> whereValues)
        {
            return "SELECT `" + Column.ColumnName + "` FROM `" + Table.TableName + "`" + CreateWhereStatement(whereValues);
        }

        /// <summary>
        /// Integer key values are written into the SQL text, and other keys become ? placeholders
        /// whose values are appended to whereValues in order, with null stored as empty. For
        /// example, keys Name (string, "Icon1") and Seq (int, 3) give " WHERE `Name` = ? AND `Seq`
        /// = 3" and whereValues ["Icon1"].
        /// </summary>
        private string CreateWhereStatement(List<string> whereValues)
        {
            string whereStatement = " WHERE ";
            var pkColumns = Table.GetPrimaryKeyColumns();
            foreach (var c in pkColumns)
            {
                string colData;
                if (typeof(short).Equals(c.DataType)  || typeof(int).Equals(c.DataType))
                {
                    colData = Row[c.ColumnName].ValueAsString();
                }
                else
                {
                    colData = "?";
                    whereValues.Add(Row[c.ColumnName].ValueAsString() ?? string.Empty);
                }
                whereStatement += ("`" + c.ColumnName + "` = " + colData);

                // AND goes between keys, not after the last one.
                if (!c.Equals(pkColumns.Last()))
                {
                    whereStatement += " AND ";
                }
            }
            return whereStatement;
        }

        private static void SetWhereValues(Record record, int firstField, List<string> whereValues)
        {
            for (int i = 0; i < whereValues.Count; i++)
            {
                record.SetString(firstField + i, whereValues[i]);
            }
        }

        /// <summary>
        /// Copies the sub-storage named in the row's Name cell into a new temporary compound file
        /// and returns a read-only stream over it. An empty name gives null.
        /// </summary>
        private Stream ReadFromStorage()
        {
            var storageName = Row["Name"].ValueAsString();
            if (storageName.IsEmpty())
            {
                return null;
            }

            Stream storageStream = null;
            Database.WithStorage(storage =>
            {
                try
                {
                    NativeMethods.STGM stgmFlags = NativeMethods.STGM.SHARE_EXCLUSIVE;

                    IStorage sourceStorage = storage.OpenStorage(storageName, IntPtr.Zero, (uint)stgmFlags, IntPtr.Zero, 0);
                    try
                    {
                        var storagePath = AppTempDirManager.GetTempFilePath();
                        // The target docfile is created with read/write access, and CREATE
                        // replaces any file already at that temp path.
                        stgmFlags = NativeMethods.STGM.READWRITE | NativeMethods.STGM.SHARE_EXCLUSIVE | NativeMethods.STGM.CREATE;

                        IStorage targetStorage;
                        var hr = NativeMethods.StgCreateDocfile(storagePath, (uint)stgmFlags, 0, out targetStorage);
                        if (hr != 0)
                        {
                            Marshal.ThrowExceptionForHR(hr);
                        }

                        try
                        {
                            sourceStorage.CopyTo(0, IntPtr.Zero, IntPtr.Zero, targetStorage);
                            targetStorage.Commit(0);
                        }
                        finally
                        {
                            Marshal.ReleaseComObject(targetStorage);
                        }

                        // DeleteOnClose removes the temp copy when the caller disposes the
                        // returned stream.
                        storageStream = new FileStream(storagePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 4096, FileOptions.DeleteOnClose);
                    }
                    finally
                    {
                        Marshal.ReleaseComObject(sourceStorage);
                    }
                }
                catch{}
            });

            // Any failure inside the callback is swallowed and leaves storageStream null, so the
            // method then returns null.
            return storageStream;
        }
    }
}
