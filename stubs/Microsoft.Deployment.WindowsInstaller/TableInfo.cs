// Stands in for WiX DTF's TableInfo, ColumnInfo, ColumnCollection and TableCollection
// (Microsoft.Deployment.WindowsInstaller), which are not served on NuGet.
// Real work: columns come from libmsi's view column info, primary keys from libmsi_database_get_primary_keys.
namespace Microsoft.Deployment.WindowsInstaller
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    public class ColumnInfo
    {
        /// <summary>typeDescriptor as MSI gives it: s72, S255, l0, i2, I4, v0 ... (lower case = required).</summary>
        public ColumnInfo(string name, string typeDescriptor)
        {
            Name = name;
            char kind = char.ToLowerInvariant(typeDescriptor[0]);
            int.TryParse(typeDescriptor.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out int size);
            Size = size;
            IsRequired = char.IsLower(typeDescriptor[0]);
            IsLocalizable = kind == 'l';
            Type = kind == 'i' || kind == 'j' ? (size == 4 ? typeof(int) : typeof(short))
                : kind == 'v' || kind == 'o' ? typeof(Stream)
                : typeof(string);
        }

        public string Name { get; }

        /// <summary>string, short, int or Stream.</summary>
        public Type Type { get; }

        public int Size { get; }

        public bool IsRequired { get; }

        public bool IsLocalizable { get; }

        public override string ToString() => Name;
    }

    public sealed class ColumnCollection : ReadOnlyCollection<ColumnInfo>
    {
        internal ColumnCollection(IList<ColumnInfo> columns)
            : base(columns)
        {
        }

        public ColumnInfo this[string columnName] => this.FirstOrDefault(c => c.Name == columnName);

        /// <summary>Reads the names and types of a view's columns.</summary>
        internal static ColumnCollection FromQuery(IntPtr query)
        {
            IntPtr names = Native.libmsi_query_get_column_info(query, Native.ColInfoNames, out IntPtr error);
            Native.Check(error, "Reading column names");
            IntPtr types = Native.libmsi_query_get_column_info(query, Native.ColInfoTypes, out error);
            Native.Check(error, "Reading column types");
            using var nameRecord = new Record(names, null);
            using var typeRecord = new Record(types, null);
            var columns = new List<ColumnInfo>();
            for (int i = 1; i <= nameRecord.FieldCount; i++)
            {
                columns.Add(new ColumnInfo(nameRecord.GetString(i), typeRecord.GetString(i)));
            }
            return new ColumnCollection(columns);
        }
    }

    public class TableInfo
    {
        private readonly Database _database;
        private ColumnCollection _columns;
        private ReadOnlyCollection<string> _primaryKeys;

        internal TableInfo(Database database, string name)
        {
            _database = database;
            Name = name;
        }

        public string Name { get; }

        public ColumnCollection Columns
        {
            get
            {
                if (_columns == null)
                {
                    using View view = _database.OpenView("SELECT * FROM `" + Name + "`");
                    _columns = view.Columns;
                }
                return _columns;
            }
        }

        /// <summary>Names of the primary key columns, in key order.</summary>
        public ReadOnlyCollection<string> PrimaryKeys => _primaryKeys ??= _database.GetPrimaryKeys(Name).AsReadOnly();

        public override string ToString() => Name;
    }

    /// <summary>The database's tables as listed in _Tables when the collection was taken.</summary>
    public sealed class TableCollection : ReadOnlyCollection<TableInfo>
    {
        internal TableCollection(IList<TableInfo> tables)
            : base(tables)
        {
        }

        /// <summary>null if the database has no such table.</summary>
        public TableInfo this[string table] => this.FirstOrDefault(t => t.Name == table);

        public bool Contains(string table) => this[table] != null;
    }
}
