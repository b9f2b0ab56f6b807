// Stands in for WiX DTF's Record (Microsoft.Deployment.WindowsInstaller), which is not served on NuGet.
// Real work over a libmsi record; stream fields are copied in and out whole.
namespace Microsoft.Deployment.WindowsInstaller
{
    using System;
    using System.IO;

    public class Record : IDisposable
    {
        private IntPtr _handle;
        private readonly ColumnCollection _columns;

        public Record(int fieldCount)
            : this(Native.libmsi_record_new((uint)fieldCount), null)
        {
        }

        internal Record(IntPtr handle, ColumnCollection columns)
        {
            _handle = handle;
            _columns = columns;
        }

        /// <summary>Engine record handles do not exist here.</summary>
        public static Record FromHandle(IntPtr handle, bool ownsHandle)
        {
            throw new NotSupportedException("Windows Installer record handles are not available here: there is no installer engine on this machine.");
        }

        internal IntPtr Handle
        {
            get
            {
                if (_handle == IntPtr.Zero)
                {
                    throw new InvalidOperationException("The record is closed.");
                }
                return _handle;
            }
        }

        public int FieldCount => (int)Native.libmsi_record_get_field_count(Handle);

        /// <summary>
        /// Fields of a record fetched from a view come back typed by their column (string, int,
        /// Stream; null for a null int or stream); other fields come back as strings.
        /// </summary>
        public object this[int field]
        {
            get
            {
                CheckField(field);
                Type type = field > 0 && _columns != null && field <= _columns.Count ? _columns[field - 1].Type : typeof(string);
                if (type == typeof(string))
                {
                    return GetString(field);
                }
                if (Native.libmsi_record_is_null(Handle, (uint)field))
                {
                    return null;
                }
                if (type == typeof(Stream))
                {
                    return GetStream(field);
                }
                return Native.libmsi_record_get_int(Handle, (uint)field);
            }
            set
            {
                CheckField(field);
                if (value == null)
                {
                    Native.libmsi_record_set_string(Handle, (uint)field, null);
                }
                else if (value is int || value is short)
                {
                    Native.libmsi_record_set_int(Handle, (uint)field, Convert.ToInt32(value));
                }
                else if (value is Stream stream)
                {
                    SetStream(field, stream);
                }
                else
                {
                    SetString(field, value.ToString());
                }
            }
        }

        /// <summary>By column name; only for records fetched from a view.</summary>
        public object this[string fieldName]
        {
            get { return this[FieldIndex(fieldName)]; }
        }

        public string GetString(int field)
        {
            CheckField(field);
            return Native.TakeString(Native.libmsi_record_get_string(Handle, (uint)field)) ?? string.Empty;
        }

        public void SetString(int field, string value)
        {
            CheckField(field);
            Native.libmsi_record_set_string(Handle, (uint)field, value);
        }

        /// <summary>A copy of the field's data, or null if the field holds no stream.</summary>
        public Stream GetStream(int field)
        {
            CheckField(field);
            byte[] data = Native.GetStream(Handle, field);
            return data == null ? null : new MemoryStream(data, false);
        }

        /// <summary>Reads the stream from its current position to the end, so it may be closed after.</summary>
        public void SetStream(int field, Stream stream)
        {
            CheckField(field);
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            Native.SetStream(Handle, field, copy.ToArray());
        }

        internal bool IsNull(int field) => Native.libmsi_record_is_null(Handle, (uint)field);

        public void Close()
        {
            if (_handle != IntPtr.Zero)
            {
                Native.g_object_unref(_handle);
                _handle = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Close();
        }

        private int FieldIndex(string fieldName)
        {
            if (_columns != null)
            {
                for (int i = 0; i < _columns.Count; i++)
                {
                    if (_columns[i].Name == fieldName)
                    {
                        return i + 1;
                    }
                }
            }
            throw new ArgumentOutOfRangeException(nameof(fieldName), "No field named '" + fieldName + "' in this record.");
        }

        private void CheckField(int field)
        {
            if (field < 0 || field > FieldCount)
            {
                throw new ArgumentOutOfRangeException(nameof(field));
            }
        }
    }
}
