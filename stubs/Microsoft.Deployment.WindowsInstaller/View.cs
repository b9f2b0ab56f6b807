// Stands in for WiX DTF's View (Microsoft.Deployment.WindowsInstaller), which is not served on NuGet.
// Execute/Fetch are libmsi's query calls; libmsi has no MsiViewModify, so Insert, Assign, Seek and Delete
// are written here as SQL on the view's table, keyed by its primary key columns, with values as parameters.
namespace Microsoft.Deployment.WindowsInstaller
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    public class View : IDisposable
    {
        private static readonly Regex FromClause = new Regex(@"\bFROM\s+(.+?)(?:\s+WHERE\b|\s+ORDER\s+BY\b|$)", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private readonly Database _database;
        private IntPtr _handle;
        private ColumnCollection _columns;
        private IList<TableInfo> _tables;

        internal View(Database database, string sql)
        {
            _database = database;
            QueryString = sql;
            _handle = Native.libmsi_query_new(database.Handle, sql, out IntPtr error);
            Native.Check(error, "Opening view '" + sql + "'");
        }

        public string QueryString { get; }

        public Database Database => _database;

        /// <summary>The view's columns, typed from the column definitions.</summary>
        public ColumnCollection Columns => _columns ??= ColumnCollection.FromQuery(Handle);

        /// <summary>The tables named in the query's FROM clause.</summary>
        public IList<TableInfo> Tables
        {
            get
            {
                if (_tables == null)
                {
                    Match match = FromClause.Match(QueryString);
                    _tables = !match.Success ? new List<TableInfo>()
                        : match.Groups[1].Value.Split(',').Select(t => new TableInfo(_database, t.Trim().Trim('`'))).ToList();
                }
                return _tables;
            }
        }

        private IntPtr Handle
        {
            get
            {
                if (_handle == IntPtr.Zero)
                {
                    throw new InvalidOperationException("The view is closed.");
                }
                return _handle;
            }
        }

        public void Execute()
        {
            Execute(null);
        }

        /// <summary>Runs the query; the record's fields fill the query's ? parameters in order.</summary>
        public void Execute(Record executeParams)
        {
            bool ok = Native.libmsi_query_execute(Handle, executeParams?.Handle ?? IntPtr.Zero, out IntPtr error);
            Native.Check(ok, error, "Executing '" + QueryString + "'");
        }

        /// <summary>The next row, or null after the last one.</summary>
        public Record Fetch()
        {
            IntPtr rec = Native.libmsi_query_fetch(Handle, out IntPtr error);
            if (rec == IntPtr.Zero)
            {
                Native.Check(error, "Fetching from '" + QueryString + "'");
                return null;
            }
            return new Record(rec, Columns);
        }

        /// <summary>Adds the record as a new row of the view's table.</summary>
        public void Insert(Record record)
        {
            string table = SingleTable();
            string sql = "INSERT INTO `" + table + "` (" + string.Join(", ", Columns.Select(c => "`" + c.Name + "`"))
                + ") VALUES (" + string.Join(", ", Columns.Select(c => "?")) + ")";
            using var values = new Record(Columns.Count);
            for (int i = 1; i <= Columns.Count; i++)
            {
                CopyField(record, i, values, i);
            }
            _database.Execute(sql, values);
        }

        /// <summary>Updates the row with the record's primary key, or inserts the record if there is none.</summary>
        public void Assign(Record record)
        {
            if (!RowExists(record))
            {
                Insert(record);
                return;
            }
            List<int> keys = KeyFields();
            List<int> others = Enumerable.Range(1, Columns.Count).Where(i => !keys.Contains(i)).ToList();
            if (others.Count == 0)
            {
                return;
            }
            string sql = "UPDATE `" + SingleTable() + "` SET " + string.Join(", ", others.Select(i => "`" + Columns[i - 1].Name + "` = ?"))
                + KeyWhere(keys);
            using var values = new Record(others.Count + keys.Count);
            int field = 1;
            foreach (int i in others.Concat(keys))
            {
                CopyField(record, i, values, field++);
            }
            _database.Execute(sql, values);
        }

        /// <summary>Fills the record from the row with the record's primary key; false if there is no such row.</summary>
        public bool Seek(Record record)
        {
            List<int> keys = KeyFields();
            string sql = "SELECT " + string.Join(", ", Columns.Select(c => "`" + c.Name + "`")) + " FROM `" + SingleTable() + "`" + KeyWhere(keys);
            using View view = _database.OpenView(sql);
            using (Record keyValues = KeyValues(record, keys))
            {
                view.Execute(keyValues);
            }
            using Record row = view.Fetch();
            if (row == null)
            {
                return false;
            }
            for (int i = 1; i <= Columns.Count; i++)
            {
                CopyField(row, i, record, i);
            }
            return true;
        }

        /// <summary>Deletes the row with the record's primary key.</summary>
        public void Delete(Record record)
        {
            List<int> keys = KeyFields();
            using Record keyValues = KeyValues(record, keys);
            _database.Execute("DELETE FROM `" + SingleTable() + "`" + KeyWhere(keys), keyValues);
        }

        public void Close()
        {
            if (_handle != IntPtr.Zero)
            {
                Native.libmsi_query_close(_handle, out IntPtr error);
                if (error != IntPtr.Zero)
                {
                    try { Native.Check(error, "Closing view"); } catch (InstallerException) { }
                }
                Native.g_object_unref(_handle);
                _handle = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Close();
        }

        private string SingleTable()
        {
            if (Tables.Count != 1)
            {
                throw new InstallerException("The view '" + QueryString + "' does not select from one table, so rows cannot be changed through it.", 1627);
            }
            return Tables[0].Name;
        }

        /// <summary>1-based fields of the view that hold the table's primary key columns, in key order.</summary>
        private List<int> KeyFields()
        {
            var fields = new List<int>();
            foreach (string key in Tables.Count == 1 ? Tables[0].PrimaryKeys : (IList<string>)Array.Empty<string>())
            {
                int index = Columns.IndexOf(Columns[key]);
                if (index < 0)
                {
                    throw new InstallerException("The view '" + QueryString + "' does not hold the primary key column '" + key + "'.", 1627);
                }
                fields.Add(index + 1);
            }
            if (fields.Count == 0)
            {
                throw new InstallerException("The view '" + QueryString + "' has no primary key to find rows by.", 1627);
            }
            return fields;
        }

        private string KeyWhere(List<int> keys) => " WHERE " + string.Join(" AND ", keys.Select(i => "`" + Columns[i - 1].Name + "` = ?"));

        private Record KeyValues(Record record, List<int> keys)
        {
            var values = new Record(keys.Count);
            for (int i = 0; i < keys.Count; i++)
            {
                CopyField(record, keys[i], values, i + 1);
            }
            return values;
        }

        private bool RowExists(Record record)
        {
            List<int> keys = KeyFields();
            using View view = _database.OpenView("SELECT `" + Columns[keys[0] - 1].Name + "` FROM `" + SingleTable() + "`" + KeyWhere(keys));
            using (Record keyValues = KeyValues(record, keys))
            {
                view.Execute(keyValues);
            }
            using Record row = view.Fetch();
            return row != null;
        }

        /// <summary>Copies one field, typed by this view's column.</summary>
        private void CopyField(Record from, int fromField, Record to, int toField)
        {
            Type type = Columns[fromField - 1].Type;
            if (fromField > from.FieldCount || from.IsNull(fromField))
            {
                to[toField] = null;
            }
            else if (type == typeof(Stream))
            {
                using Stream stream = from.GetStream(fromField);
                to[toField] = stream;
            }
            else if (type == typeof(string))
            {
                to.SetString(toField, from.GetString(fromField));
            }
            else
            {
                to[toField] = Native.libmsi_record_get_int(from.Handle, (uint)fromField);
            }
        }
    }
}
