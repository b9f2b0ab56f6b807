// Stands in for WiX DTF (Microsoft.Deployment.WindowsInstaller), which is not served on NuGet.
// The calls into Debian's libmsi (package libmsi0, the msitools library) and GLib that do the real work.
namespace Microsoft.Deployment.WindowsInstaller
{
    using System;
    using System.Runtime.InteropServices;

    internal static class Native
    {
        private const string Msi = "libmsi.so.0";
        private const string GObject = "libgobject-2.0.so.0";
        private const string GLib = "libglib-2.0.so.0";
        private const string Gio = "libgio-2.0.so.0";

        internal const int NullInteger = unchecked((int)0x80000000);
        internal const uint FlagReadOnly = 1, FlagCreate = 2, FlagTransact = 4;
        internal const int ColInfoNames = 0, ColInfoTypes = 1;

        [StructLayout(LayoutKind.Sequential)]
        private struct GError
        {
            public uint Domain;
            public int Code;
            public IntPtr Message;
        }

        [DllImport(Msi)] internal static extern IntPtr libmsi_database_new([MarshalAs(UnmanagedType.LPUTF8Str)] string path, uint flags, [MarshalAs(UnmanagedType.LPUTF8Str)] string persist, out IntPtr error);
        [DllImport(Msi)] internal static extern IntPtr libmsi_database_get_primary_keys(IntPtr db, [MarshalAs(UnmanagedType.LPUTF8Str)] string table, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_database_apply_transform(IntPtr db, [MarshalAs(UnmanagedType.LPUTF8Str)] string file, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_database_export(IntPtr db, [MarshalAs(UnmanagedType.LPUTF8Str)] string table, int fd, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_database_import(IntPtr db, [MarshalAs(UnmanagedType.LPUTF8Str)] string path, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_database_merge(IntPtr db, IntPtr merge, [MarshalAs(UnmanagedType.LPUTF8Str)] string table, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_database_commit(IntPtr db, out IntPtr error);

        [DllImport(Msi)] internal static extern IntPtr libmsi_query_new(IntPtr db, [MarshalAs(UnmanagedType.LPUTF8Str)] string query, out IntPtr error);
        [DllImport(Msi)] internal static extern IntPtr libmsi_query_fetch(IntPtr query, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_query_execute(IntPtr query, IntPtr rec, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_query_close(IntPtr query, out IntPtr error);
        [DllImport(Msi)] internal static extern IntPtr libmsi_query_get_column_info(IntPtr query, int info, out IntPtr error);

        [DllImport(Msi)] internal static extern IntPtr libmsi_record_new(uint count);
        [DllImport(Msi)] internal static extern uint libmsi_record_get_field_count(IntPtr rec);
        [DllImport(Msi)] internal static extern bool libmsi_record_is_null(IntPtr rec, uint field);
        [DllImport(Msi)] internal static extern bool libmsi_record_set_int(IntPtr rec, uint field, int val);
        [DllImport(Msi)] internal static extern int libmsi_record_get_int(IntPtr rec, uint field);
        [DllImport(Msi)] internal static extern bool libmsi_record_set_string(IntPtr rec, uint field, [MarshalAs(UnmanagedType.LPUTF8Str)] string val);
        [DllImport(Msi)] internal static extern IntPtr libmsi_record_get_string(IntPtr rec, uint field);
        [DllImport(Msi)] internal static extern bool libmsi_record_set_stream(IntPtr rec, uint field, IntPtr input, UIntPtr count, IntPtr cancellable, out IntPtr error);
        [DllImport(Msi)] internal static extern IntPtr libmsi_record_get_stream(IntPtr rec, uint field);

        [DllImport(Msi)] internal static extern IntPtr libmsi_summary_info_new(IntPtr db, uint updateCount, out IntPtr error);
        [DllImport(Msi)] internal static extern int libmsi_summary_info_get_property_type(IntPtr si, int prop, out IntPtr error);
        [DllImport(Msi)] internal static extern IntPtr libmsi_summary_info_get_string(IntPtr si, int prop, out IntPtr error);
        [DllImport(Msi)] internal static extern int libmsi_summary_info_get_int(IntPtr si, int prop, out IntPtr error);
        [DllImport(Msi)] internal static extern ulong libmsi_summary_info_get_filetime(IntPtr si, int prop, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_summary_info_set_string(IntPtr si, int prop, [MarshalAs(UnmanagedType.LPUTF8Str)] string value, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_summary_info_set_int(IntPtr si, int prop, int value, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_summary_info_set_filetime(IntPtr si, int prop, ulong value, out IntPtr error);
        [DllImport(Msi)] internal static extern bool libmsi_summary_info_persist(IntPtr si, out IntPtr error);

        [DllImport(GObject)] internal static extern void g_object_unref(IntPtr obj);
        [DllImport(GLib)] internal static extern void g_free(IntPtr mem);
        [DllImport(GLib)] private static extern void g_error_free(IntPtr error);
        [DllImport(GLib)] private static extern IntPtr g_quark_to_string(uint quark);
        [DllImport(GLib)] private static extern IntPtr g_bytes_new(byte[] data, UIntPtr size);
        [DllImport(GLib)] private static extern void g_bytes_unref(IntPtr bytes);
        [DllImport(Gio)] private static extern IntPtr g_memory_input_stream_new_from_bytes(IntPtr bytes);
        [DllImport(Gio)] private static extern IntPtr g_input_stream_read(IntPtr stream, byte[] buffer, UIntPtr count, IntPtr cancellable, out IntPtr error);

        /// <summary>Throws an InstallerException for a set GError (and frees it).</summary>
        internal static void Check(IntPtr error, string what)
        {
            if (error == IntPtr.Zero)
            {
                return;
            }
            GError e = Marshal.PtrToStructure<GError>(error);
            string message = Marshal.PtrToStringUTF8(e.Message);
            bool resultDomain = Marshal.PtrToStringUTF8(g_quark_to_string(e.Domain)) == "libmsi-result-error-quark";
            g_error_free(error);
            throw new InstallerException(what + ": " + message, resultDomain ? ToWin32(e.Code) : 1627);
        }

        /// <summary>Throws when a call failed, with its GError if it set one.</summary>
        internal static void Check(bool ok, IntPtr error, string what)
        {
            Check(error, what);
            if (!ok)
            {
                throw new InstallerException(what + " failed.", 1627);
            }
        }

        internal static string TakeString(IntPtr str)
        {
            if (str == IntPtr.Zero)
            {
                return null;
            }
            string s = Marshal.PtrToStringUTF8(str);
            g_free(str);
            return s;
        }

        /// <summary>Gives libmsi a GInputStream over a copy of the bytes.</summary>
        internal static void SetStream(IntPtr rec, int field, byte[] data)
        {
            IntPtr bytes = g_bytes_new(data, (UIntPtr)data.Length);
            IntPtr input = g_memory_input_stream_new_from_bytes(bytes);
            g_bytes_unref(bytes);
            try
            {
                bool ok = libmsi_record_set_stream(rec, (uint)field, input, (UIntPtr)data.Length, IntPtr.Zero, out IntPtr error);
                Check(ok, error, "Setting a stream field");
            }
            finally
            {
                g_object_unref(input);
            }
        }

        /// <summary>Reads a record's stream field whole; null if the field holds no stream.</summary>
        internal static byte[] GetStream(IntPtr rec, int field)
        {
            IntPtr input = libmsi_record_get_stream(rec, (uint)field);
            if (input == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                var result = new System.IO.MemoryStream();
                byte[] buffer = new byte[65536];
                while (true)
                {
                    long n = (long)g_input_stream_read(input, buffer, (UIntPtr)buffer.Length, IntPtr.Zero, out IntPtr error);
                    Check(error, "Reading a stream field");
                    if (n <= 0)
                    {
                        break;
                    }
                    result.Write(buffer, 0, (int)n);
                }
                return result.ToArray();
            }
            finally
            {
                g_object_unref(input);
            }
        }

        /// <summary>libmsi's result codes are Wine's, which are the Windows Installer error codes.</summary>
        private static int ToWin32(int code)
        {
            int[] codes = { 0, 5, 6, 8, 13, 14, 87, 110, 120, 234, 1168, 1246, 1608, 1615, 1616, 1627, 1628, 1629, 1804 };
            return code >= 0 && code < codes.Length ? codes[code] : 1627;
        }
    }
}
