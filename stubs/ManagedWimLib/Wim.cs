// Stands in for ManagedWimLib's Wim class, which NuGet does not serve here. The real package wraps the native wimlib;
// this one calls the same wimlib through Debian's libwim15 (libwim.so.15, UTF-8 paths) with a thin P/Invoke, so WIM
// files are really created, written and extracted. Only the members 032 calls.
using System;
using System.Runtime.InteropServices;

namespace ManagedWimLib
{
    public sealed class Wim : IDisposable
    {
        private const string Library = "libwim.so.15";

        private IntPtr _handle;
        private NativeProgressFunc? _progressFunc;

        private Wim(IntPtr handle)
        {
            _handle = handle;
        }

        /// <summary>
        /// libPath names the Windows wimlib DLL shipped with the program; here Debian's libwim15 is used instead.
        /// </summary>
        public static void GlobalInit(string libPath)
        {
            Check(wimlib_global_init(0));
        }

        public static Wim CreateNewWim(CompressionType compType)
        {
            Check(wimlib_create_new_wim((int)compType, out var handle));
            return new Wim(handle);
        }

        public static Wim OpenWim(string wimFile, OpenFlags openFlags)
        {
            Check(wimlib_open_wim(wimFile, (int)openFlags, out var handle));
            return new Wim(handle);
        }

        public void RegisterCallback(ProgressCallback callback, object? userData = null)
        {
            // The delegate is kept in a field so that it lives as long as wimlib may call it.
            _progressFunc = (msg, info, ctx) => callback(msg, ReadInfo(msg, info), userData);
            wimlib_register_progress_function(_handle, _progressFunc, IntPtr.Zero);
        }

        public void AddImage(string source, string name, string? configFile, AddFlags addFlags)
        {
            Check(wimlib_add_image(_handle, source, name, configFile, (int)addFlags));
        }

        public void Write(string path, int image, WriteFlags writeFlags, uint numThreads)
        {
            Check(wimlib_write(_handle, path, image, (int)writeFlags, numThreads));
        }

        public void ExtractImage(int image, string target, ExtractFlags extractFlags)
        {
            Check(wimlib_extract_image(_handle, image, target, (int)extractFlags));
        }

        public void Dispose()
        {
            if (_handle != IntPtr.Zero)
            {
                wimlib_free(_handle);
                _handle = IntPtr.Zero;
            }
        }

        private static object? ReadInfo(ProgressMsg msg, IntPtr info)
        {
            if (info == IntPtr.Zero)
            {
                return null;
            }

            if (msg == ProgressMsg.WriteStreams)
            {
                return new WriteStreamsProgress
                {
                    TotalBytes = (ulong)Marshal.ReadInt64(info, 0),
                    CompletedBytes = (ulong)Marshal.ReadInt64(info, 16),
                };
            }

            // Messages 0 to 8 are the EXTRACT_* ones, which carry wimlib_progress_info.extract.
            if ((int)msg <= 8)
            {
                return new ExtractProgress
                {
                    TotalBytes = (ulong)Marshal.ReadInt64(info, 40),
                    CompletedBytes = (ulong)Marshal.ReadInt64(info, 48),
                    CurrentFileCount = (ulong)Marshal.ReadInt64(info, 96),
                    EndFileCount = (ulong)Marshal.ReadInt64(info, 104),
                };
            }

            return null;
        }

        private static void Check(int errorCode)
        {
            if (errorCode != 0)
            {
                throw new WimLibException(errorCode, Marshal.PtrToStringUTF8(wimlib_get_error_string(errorCode)));
            }
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate CallbackStatus NativeProgressFunc(ProgressMsg msg, IntPtr info, IntPtr progctx);

        [DllImport(Library)] private static extern int wimlib_global_init(int initFlags);
        [DllImport(Library)] private static extern int wimlib_create_new_wim(int ctype, out IntPtr wim);
        [DllImport(Library)] private static extern int wimlib_open_wim([MarshalAs(UnmanagedType.LPUTF8Str)] string wimFile, int openFlags, out IntPtr wim);
        [DllImport(Library)] private static extern void wimlib_register_progress_function(IntPtr wim, NativeProgressFunc progfunc, IntPtr progctx);
        [DllImport(Library)] private static extern int wimlib_add_image(IntPtr wim, [MarshalAs(UnmanagedType.LPUTF8Str)] string source, [MarshalAs(UnmanagedType.LPUTF8Str)] string name, [MarshalAs(UnmanagedType.LPUTF8Str)] string? configFile, int addFlags);
        [DllImport(Library)] private static extern int wimlib_write(IntPtr wim, [MarshalAs(UnmanagedType.LPUTF8Str)] string path, int image, int writeFlags, uint numThreads);
        [DllImport(Library)] private static extern int wimlib_extract_image(IntPtr wim, int image, [MarshalAs(UnmanagedType.LPUTF8Str)] string target, int extractFlags);
        [DllImport(Library)] private static extern void wimlib_free(IntPtr wim);
        [DllImport(Library)] private static extern IntPtr wimlib_get_error_string(int code);
    }

    public delegate CallbackStatus ProgressCallback(ProgressMsg msg, object? info, object? progctx);

    public class WriteStreamsProgress
    {
        public ulong TotalBytes { get; init; }
        public ulong CompletedBytes { get; init; }
    }

    public class ExtractProgress
    {
        public ulong TotalBytes { get; init; }
        public ulong CompletedBytes { get; init; }
        public ulong CurrentFileCount { get; init; }
        public ulong EndFileCount { get; init; }
    }

    public class WimLibException : Exception
    {
        public WimLibException(int errorCode, string? message) : base(message ?? $"wimlib error {errorCode}.")
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }

    /// <summary>
    /// Values of wimlib's enum wimlib_progress_msg.
    /// </summary>
    public enum ProgressMsg
    {
        ExtractImageBegin = 0,
        ExtractFileStructure = 3,
        ExtractStreams = 4,
        ScanEnd = 11,
        WriteStreams = 12,
    }

    public enum CallbackStatus
    {
        Continue = 0,
        Abort = 1,
    }

    public enum CompressionType
    {
        None = 0,
        XPRESS = 1,
        LZX = 2,
        LZMS = 3,
    }

    [Flags]
    public enum AddFlags
    {
        None = 0,
    }

    [Flags]
    public enum WriteFlags
    {
        None = 0,
    }

    [Flags]
    public enum OpenFlags
    {
        None = 0,
    }

    [Flags]
    public enum ExtractFlags
    {
        None = 0,
    }
}
