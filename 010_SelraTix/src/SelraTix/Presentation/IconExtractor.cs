/*
 * Pulls icons out of files. Each public extractor first tries to load the file itself as an Icon.
 * Only when that throws does it open the file as a data-only module and rebuild one .ico image per
 * RT_GROUP_ICON resource from the group directory and its RT_ICON images. The stream overload
 * first copies the data to a temp file and passes that path on. Failures in the resource path are
 * logged and give an empty list or null instead of an exception.
 */
namespace SelraTix.Presentation
{
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SelraTix.Commons;

    public static class IconExtractor
    {

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hFile, uint dwFlags);

        [DllImport("kernel32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern bool EnumResourceNames(IntPtr hModule, IntPtr lpszType, ENUMRESNAMEPROC lpEnumFunc, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern IntPtr FindResource(IntPtr hModule, IntPtr lpName, IntPtr lpType);

        [DllImport("kernel32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern IntPtr LoadResource(IntPtr hModule, IntPtr hResInfo);

        [DllImport("kernel32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern IntPtr LockResource(IntPtr hResData);

        [DllImport("kernel32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern uint SizeofResource(IntPtr hModule, IntPtr hResInfo);

        [DllImport("Shell32", CharSet = CharSet.Auto)]
        [SuppressUnmanagedCodeSecurity]
        private static extern int ExtractIconEx(string lpszFile, int nIconIndex, IntPtr[] phIconLarge, IntPtr[] phIconSmall, int nIcons);

        [DllImport("user32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern int DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Maps the file only to read its resources, without running any of its code, so the handle
        /// serves only resource lookups.
        /// </summary>
        private const uint LOAD_LIBRARY_AS_DATAFILE = 0x00000002;
        /// <summary>
        /// Standard Win32 resource type IDs for a single icon image (3) and for an icon group
        /// directory (14).
        /// </summary>
        private static readonly IntPtr RT_ICON = new IntPtr(3);
        private static readonly IntPtr RT_GROUP_ICON = new IntPtr(14);

        public static List<Icon> ExtractIcons(System.IO.Stream stream)
        {
            try
            {
                var tempFile = AppTempDirManager.GetTempFilePath();
                using (var fileStream = File.Create(tempFile))
                {
                    // Rewinds only when needed, so a non-seekable stream still at its start is
                    // copied without a Seek call, which such a stream would reject.
                    if (stream.Position > 0)
                    {
                        stream.Seek(0, SeekOrigin.Begin);
                    }
                    stream.CopyTo(fileStream);
                }
                var icons = ExtractIcons(tempFile);
                File.Delete(tempFile);
                return icons;
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to extract icons from stream" + ex);
            }
            return new List<Icon>();
        }

        public static List<Icon> ExtractIcons(string filePath)
        {
            // The direct load yields at most one Icon; the resource fallback runs only when it
            // yields none, and it can return one icon per group.
            var icons = TryExtractIconWithDotNetAPI(filePath);
            if (icons.IsEmpty())
            {
                try
                {

                    icons.AddRange(ExtractIconsFromResource(filePath).Select(x => new Icon(x)));
                }
                catch (Exception ex)
                {
                    Logger.Error("Failed to extract icons from path - " + filePath, ex);
                }
            }
            return icons;
        }

        public static List<Stream> ExtractIconsAsStreams(string filePath)
        {
            // Uses the same fallback order as ExtractIcons, but each result is a MemoryStream
            // rewound to 0 so callers can read it at once.
            var icons = TryExtractIconWithDotNetAPI(filePath).Select(icon =>
            {
                var stream = new MemoryStream();
                icon.Save(stream);
                stream.Seek(0, SeekOrigin.Begin);
                return (Stream)stream;
            }).ToList();
            if (icons.IsEmpty())
            {
                try
                {
                    icons.AddRange(ExtractIconsFromResource(filePath));
                }
                catch (Exception ex)
                {
                    Logger.Error("Failed to extract icons from path - " + filePath, ex);
                }
            }
            return icons;
        }

        private static List<Icon> TryExtractIconWithDotNetAPI(string filePath)
        {
            try
            {
                // Any exception is swallowed here; the empty list is what sends callers to the
                // resource fallback.
                return new Icon(filePath).ToSingletonList();
            }
            catch
            {
            }

            return new List<Icon>();
        }

        /// <summary>
        /// The icon in .ico format, positioned at its start.
        /// </summary>
        public static MemoryStream IconToStream(Icon icon)
        {
            var stream = new MemoryStream();
            icon.Save(stream);
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        /// <summary>
        /// Since Windows 10 the icons of system files such as shell32.dll live in
        /// %WINDIR%\SystemResources\&lt;name&gt;.mun; a file without such a twin is returned as is.
        /// </summary>
        public static string GetMunIcons(string filePath)
        {
            // Only the file name is kept, so shell32.dll in any folder maps to the same
            // SystemResources\shell32.dll.mun candidate.
            var munPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "SystemResources", Path.GetFileName(filePath) + ".mun");
            return File.Exists(munPath) ? munPath : filePath;
        }

        /// <summary>
        /// A position of 0 or more picks the group at that zero-based index in enumeration order. A
        /// negative position picks the group whose integer resource ID is its absolute value, so -3
        /// picks ID 3. A file that loads directly as an Icon returns that icon whatever the
        /// position. Null comes back when nothing matches or extraction fails.
        /// </summary>
        public static Stream ExtractIconAtPositionAsStream(string filePath, int position)
        {
            var icons = TryExtractIconWithDotNetAPI(filePath).Select(icon =>
            {
                var stream = new MemoryStream();
                icon.Save(stream);
                stream.Seek(0, SeekOrigin.Begin);
                return (Stream)stream;
            }).ToList();
            if (icons.IsEmpty())
            {
                try
                {
                    icons.AddRange(ExtractIconsFromResource(filePath, position));
                }
                catch (Exception ex)
                {
                    Logger.Error("Failed to extract icons from path - " + filePath, ex);
                }
            }

            return icons.FirstOrDefault();
        }

        private static List<Stream> ExtractIconsFromResource(string fileName, int? position = null)
        {
            // Null is rejected before any native call; a load failure throws a Win32Exception
            // carrying the last Win32 error, which callers log.
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            List<Stream> icons = new List<Stream>();
            IntPtr hModule = IntPtr.Zero;
            try
            {
                hModule = LoadLibraryEx(fileName, IntPtr.Zero, LOAD_LIBRARY_AS_DATAFILE);
                if (hModule == IntPtr.Zero)
                {
                    throw new Win32Exception();
                }

                int currentPosition = 0;
                ENUMRESNAMEPROC lpEnumFunc = delegate (IntPtr h, IntPtr t, IntPtr name, IntPtr l)
                {
                    // load group icon resource

                    byte[] groupData = GetDataFromResource(hModule, RT_GROUP_ICON, name);

                    // write Win32 icon header
                    int iconCount = BitConverter.ToUInt16(groupData, 4);
                    // Group data starts with a 6-byte header whose image count sits at byte 4,
                    // then one 14-byte entry per image with its byte size at entry offset 8. The
                    // .ico needs 16-byte entries plus the image bytes, so two images of 1000 and
                    // 2000 bytes give 6 + 32 + 3000 = 3038. This only sets the buffer's initial
                    // capacity.
                    int sizeInBytes = 6 + (16 * iconCount);
                    for (int i = 0; i < iconCount; i++)
                    {
                        sizeInBytes += BitConverter.ToInt32(groupData, 6 + (14 * i) + 8);
                    }
                    using (var iconStream = new BinaryWriter(new MemoryStream(sizeInBytes)))
                    {
                        // The 6-byte header is the same in both formats, so it is copied as is.
                        iconStream.Write(groupData, 0, 6);
                        // Image data begins right after the directory, at 38 for two images, and
                        // advances by each image's length.
                        int offset = 6 + (16 * iconCount);
                        for (int i = 0; i < iconCount; i++)
                        {
                            ushort id = BitConverter.ToUInt16(groupData, 6 + (14 * i) + 12);
                            // The 2-byte ID at entry offset 12 names the RT_ICON resource that
                            // holds this image's bytes.
                            byte[] iconData = GetDataFromResource(hModule, RT_ICON, id);
                            // Each 16-byte .ico entry is the group entry's first 8 bytes, then the
                            // image's actual length and its file offset as 4-byte integers. The
                            // group's 2-byte resource ID is dropped.
                            iconStream.Seek(6 + (16 * i), SeekOrigin.Begin);
                            iconStream.Write(groupData, 6 + (14 * i), 8);
                            iconStream.Write(iconData.Length);
                            iconStream.Write(offset);
                            iconStream.Seek(offset, SeekOrigin.Begin);
                            iconStream.Write(iconData, 0, iconData.Length);
                            offset += iconData.Length;
                        }

                        if (position != null)
                        {
                            // GET_RESOURCE_ID gives null for string-named groups, so a negative
                            // position never matches them.
                            if (position < 0 && GET_RESOURCE_ID(name) == -position)
                            {
                                // ToArray copies the bytes, so the returned stream starts at 0 and
                                // no longer depends on the writer disposed just below.
                                icons.Add(new MemoryStream(((MemoryStream)iconStream.BaseStream).ToArray()));
                            }
                            else if (position >= 0 && position == currentPosition)
                            {
                                icons.Add(new MemoryStream(((MemoryStream)iconStream.BaseStream).ToArray()));
                            }
                        }
                        else
                        {
                            icons.Add(new MemoryStream(((MemoryStream)iconStream.BaseStream).ToArray()));
                        }
                    }

                    // Counts every group visited, matched or not, which is what makes a
                    // non-negative position a zero-based index; returning true keeps enumeration
                    // going to the last group.
                    ++currentPosition;
                    return true;
                };
                // Its return value is not checked, so a module with no group icons gives an empty
                // list rather than an exception.
                EnumResourceNames(hModule, RT_GROUP_ICON, lpEnumFunc, IntPtr.Zero);
            }
            finally
            {
                if (hModule != IntPtr.Zero)
                {
                    FreeLibrary(hModule);
                }
            }

            return icons;
        }

        /// <summary>
        /// Each of the four steps returns zero on failure, and that is turned into a
        /// Win32Exception. The bytes are copied into a managed array because the locked pointer
        /// refers into the loaded module, which FreeLibrary releases once enumeration ends.
        /// </summary>
        private static byte[] GetDataFromResource(IntPtr hModule, IntPtr type, IntPtr name)
        {
            // load the resource
            IntPtr hResource = FindResource(hModule, name, type);
            if (hResource == IntPtr.Zero)
            {
                throw new Win32Exception();
            }
            IntPtr hGlobal = LoadResource(hModule, hResource);
            if (hGlobal == IntPtr.Zero)
            {
                throw new Win32Exception();
            }

            // lock the resource, getting a pointer to its data
            IntPtr pointer = LockResource(hGlobal);
            if (pointer == IntPtr.Zero)
            {
                throw new Win32Exception();
            }

            // make a managed copy of the resource data
            uint size = SizeofResource(hModule, hResource);
            if (size == 0)
            {
                throw new Win32Exception();
            }

            byte[] data = new byte[size];
            Marshal.Copy(pointer, data, 0, data.Length);
            return data;
        }

        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private delegate bool ENUMRESNAMEPROC(IntPtr hModule, IntPtr lpszType, IntPtr lpszName, IntPtr lParam);

        /// <summary>
        /// Mirrors the Win32 rule that a resource name whose value fits in 16 bits is an integer ID
        /// rather than a string pointer.
        /// </summary>
        private static bool IS_INTRESOURCE(IntPtr value)
        {
            return ((uint)(int)value) <= ushort.MaxValue;
        }

        private static uint? GET_RESOURCE_ID(IntPtr value)
        {

            if (!IS_INTRESOURCE(value))
            {
                return null;
            }
            return (uint)(int)value;
        }
    }
}
