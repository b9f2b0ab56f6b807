using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.IO.Hashing;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Microsoft.Msix.Utils;
using SelraTix.Commons;
using SelraTix.Tpw.Mrm;

namespace SelraTix.Msix.Builder
{
    /// <summary>
    /// Settings of a written package: whether AppxBlockMap.xml is written, the hash algorithm of its
    /// block hashes (it must be the one the package is signed with) and how the files are compressed.
    /// </summary>
    internal class MsixPackageSettings
    {
        public MsixPackageSettings(bool generateBlockMap, string hashAlgorithm, AppxPackagingInterop.APPX_COMPRESSION_OPTION compressionOption)
        {
            GenerateBlockMap = generateBlockMap;
            HashAlgorithm = hashAlgorithm;
            CompressionOption = compressionOption;
        }

        public bool GenerateBlockMap { get; }

        public string HashAlgorithm { get; }

        public AppxPackagingInterop.APPX_COMPRESSION_OPTION CompressionOption { get; }
    }

    /// <summary>
    /// A folder for temporary files of one package, removed with everything in it on Dispose.
    /// </summary>
    internal class MsixTempDirectory : IDisposable
    {
        public MsixTempDirectory()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SelraTix.Msix." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        /// <summary>
        /// A new file path in the folder; the file is not created.
        /// </summary>
        public string GetTempFilePath() => System.IO.Path.Combine(Path, Guid.NewGuid().ToString("N") + ".tmp");

        public void Dispose() => Path.DeleteDirectory();
    }

    /// <summary>
    /// Writes an .msix package: an OPC zip holding the payload files, Registry.dat and resources.pri
    /// when there are registry values or indexed resources, AppxManifest.xml, AppxBlockMap.xml (the
    /// hash of every 64 KiB block of every file) and [Content_Types].xml. Files are written as they
    /// are added. Write adds the manifest; Dispose then completes the package, or, when no manifest
    /// was written (the build failed), deletes the partial file. The signature (AppxSignature.p7x)
    /// is added later by signtool.
    /// </summary>
    internal class MsixPackageWriter : IDisposable
    {
        private const int BlockSize = 64 * 1024;
        private const string ManifestName = "AppxManifest.xml";
        private const string BlockMapName = "AppxBlockMap.xml";
        private const string ContentTypesName = "[Content_Types].xml";
        private const string RegistryHiveName = "Registry.dat";
        private const string ResourceIndexName = "resources.pri";
        private const string BlockMapNamespace = "http://schemas.microsoft.com/appx/2010/blockmap";
        private const string ContentTypesNamespace = "http://schemas.openxmlformats.org/package/2006/content-types";
        // Entries at least this large get Zip64 sizes; the margin leaves room for a deflated size
        // slightly larger than the file.
        private const long Zip64Threshold = 0xFF000000L;

        private static readonly IReadOnlyDictionary<string, string> HashMethods = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["SHA256"] = "http://www.w3.org/2001/04/xmlenc#sha256",
            ["SHA384"] = "http://www.w3.org/2001/04/xmldsig-more#sha384",
            ["SHA512"] = "http://www.w3.org/2001/04/xmlenc#sha512"
        };

        private static readonly IReadOnlyDictionary<string, string> ContentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["png"] = "image/png",
            ["jpg"] = "image/jpeg",
            ["jpeg"] = "image/jpeg",
            ["gif"] = "image/gif",
            ["bmp"] = "image/bmp",
            ["ico"] = "image/vnd.microsoft.icon",
            ["xml"] = "application/xml",
            ["json"] = "application/json",
            ["txt"] = "text/plain",
            ["htm"] = "text/html",
            ["html"] = "text/html",
            ["exe"] = "application/x-msdownload",
            ["dll"] = "application/x-msdownload"
        };

        private readonly string _packagePath;
        private readonly string _packageName;
        private readonly MsixPackageSettings _settings;
        private readonly FileStream _stream;
        private readonly List<ZipEntry> _entries = new List<ZipEntry>();
        private readonly HashSet<string> _entryNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<MsixRegistryItem> _registryItems = new List<MsixRegistryItem>();
        private readonly List<string> _resources = new List<string>();
        private readonly DateTime _timestamp = DateTime.Now;
        private bool _manifestWritten;
        private bool _disposed;

        private MsixPackageWriter(string packagePath, string packageName, MsixPackageSettings settings)
        {
            if (!HashMethods.ContainsKey(settings.HashAlgorithm ?? string.Empty))
            {
                throw new ArgumentException($"The hash algorithm \"{settings.HashAlgorithm}\" cannot be used for an MSIX block map.");
            }

            _packagePath = packagePath;
            _packageName = packageName;
            _settings = settings;
            _stream = new FileStream(packagePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
            MsixPackageTempDir = new MsixTempDirectory();
        }

        public static MsixPackageWriter Create(string packagePath, string packageName, MsixPackageSettings settings)
        {
            return new MsixPackageWriter(packagePath, packageName, settings);
        }

        public MsixTempDirectory MsixPackageTempDir { get; }

        public void AddFile(string sourcePath, string packagePath)
        {
            using (var source = File.OpenRead(sourcePath))
            {
                AddFile(source, packagePath);
            }
        }

        /// <summary>
        /// Adds the stream from its current position to its end; a seekable stream is put back where
        /// it was, so the same stream can be added again under another name.
        /// </summary>
        public void AddFile(Stream stream, string packagePath)
        {
            var name = NormalizePackagePath(packagePath);
            AddEntry(stream, name, ToPartName(name), true);
        }

        /// <summary>
        /// The values are written into Registry.dat when the manifest is written.
        /// </summary>
        public void AddRegistry(MsixRegistryItem registryItem)
        {
            _registryItems.Add(registryItem);
        }

        /// <summary>
        /// Marks a file already in the package for resources.pri, which is made when the manifest is
        /// written. The index is made by the Windows MRM library (mrmsupport.dll); elsewhere the
        /// package is written without resources.pri.
        /// </summary>
        public void IndexResource(string packagePath)
        {
            _resources.Add(NormalizePackagePath(packagePath));
        }

        public void Write(SelraTix.Msix.Package.Package manifest)
        {
            AddPackageFiles();
            using (var manifestStream = new MemoryStream())
            {
                MsixManifestSerializer.Instance.Write(manifestStream, manifest);
                manifestStream.Position = 0;
                AddEntry(manifestStream, ManifestName, ManifestName, true);
            }

            _manifestWritten = true;
        }

        /// <summary>
        /// Writes the given manifest file as it is.
        /// </summary>
        public void Write(string manifestPath)
        {
            AddPackageFiles();
            using (var manifestStream = File.OpenRead(manifestPath))
            {
                AddEntry(manifestStream, ManifestName, ManifestName, true);
            }

            _manifestWritten = true;
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            var completed = false;
            try
            {
                if (_manifestWritten)
                {
                    if (_settings.GenerateBlockMap)
                    {
                        using (var blockMap = CreateBlockMap())
                        {
                            AddEntry(blockMap, BlockMapName, BlockMapName, false);
                        }
                    }

                    using (var contentTypes = CreateContentTypes())
                    {
                        AddEntry(contentTypes, ContentTypesName, ContentTypesName, false);
                    }

                    WriteCentralDirectory();
                    completed = true;
                }
            }
            finally
            {
                _stream.Dispose();
                if (!completed)
                {
                    File.Delete(_packagePath);
                }

                MsixPackageTempDir.Dispose();
            }
        }

        private void AddPackageFiles()
        {
            if (_registryItems.Count > 0)
            {
                var hivePath = MsixPackageTempDir.GetTempFilePath();
                MsixRegistryHive.Save(_registryItems, hivePath);
                AddFile(hivePath, RegistryHiveName);
            }

            if (_resources.Count > 0 && OperatingSystem.IsWindows())
            {
                AddFile(CreateResourceIndex(), ResourceIndexName);
            }
        }

        private string CreateResourceIndex()
        {
            var projectRoot = Path.Combine(MsixPackageTempDir.Path, "pri");
            Directory.CreateDirectory(projectRoot);
            using (var indexer = new ResourcesIndexer(_packageName, projectRoot, MsixResourcesConfig.DefaultQualifiers))
            {
                foreach (var resource in _resources.Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    var entry = _entries.FirstOrDefault(e => e.Name.Equals(resource, StringComparison.OrdinalIgnoreCase));
                    if (entry == null)
                    {
                        continue;
                    }

                    var filePath = Path.Combine(projectRoot, resource.Replace('\\', Path.DirectorySeparatorChar));
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                    ExtractEntry(entry, filePath);
                    indexer.IndexFile(filePath);
                }

                return indexer.GenerateResourceFile();
            }
        }

        private void AddEntry(Stream source, string name, string partName, bool inBlockMap)
        {
            if (!_entryNames.Add(name))
            {
                throw new InvalidOperationException($"The package already holds \"{name}\".");
            }

            if (!source.CanSeek)
            {
                var buffered = new MemoryStream();
                source.CopyTo(buffered);
                buffered.Position = 0;
                source = buffered;
            }

            var start = source.Position;
            var size = source.Length - start;
            var compress = size > 0 && _settings.CompressionOption != AppxPackagingInterop.APPX_COMPRESSION_OPTION.APPX_COMPRESSION_OPTION_NONE;
            var entry = new ZipEntry
            {
                Name = name,
                PartName = partName,
                InBlockMap = inBlockMap,
                Method = (ushort)(compress ? 8 : 0),
                Zip64 = size >= Zip64Threshold,
                Offset = _stream.Position
            };

            WriteLocalHeader(entry);
            entry.LfhSize = _stream.Position - entry.Offset;
            var dataStart = _stream.Position;

            var crc = new Crc32();
            using (var hash = IncrementalHash.CreateHash(new HashAlgorithmName(_settings.HashAlgorithm.ToUpperInvariant())))
            {
                var deflate = compress ? new DeflateStream(_stream, CompressionLevelOf(_settings.CompressionOption), true) : null;
                var buffer = new byte[BlockSize];
                int read;
                while ((read = ReadBlock(source, buffer)) > 0)
                {
                    crc.Append(buffer.AsSpan(0, read));
                    hash.AppendData(buffer, 0, read);
                    entry.Size += read;

                    var blockStart = _stream.Position;
                    if (deflate != null)
                    {
                        deflate.Write(buffer, 0, read);
                        // Each block is flushed, so its compressed size is known; the last one
                        // also carries the end of the deflate stream.
                        if (entry.Size == size)
                        {
                            deflate.Dispose();
                            deflate = null;
                        }
                        else
                        {
                            deflate.Flush();
                        }
                    }
                    else
                    {
                        _stream.Write(buffer, 0, read);
                    }

                    entry.Blocks.Add(new BlockInfo(Convert.ToBase64String(hash.GetHashAndReset()), compress ? _stream.Position - blockStart : null));
                }

                deflate?.Dispose();
            }

            entry.CompressedSize = _stream.Position - dataStart;
            entry.Crc = crc.GetCurrentHashAsUInt32();

            // The sizes and CRC are known only now; they are written into the local header.
            var end = _stream.Position;
            _stream.Position = entry.Offset + 14;
            WriteUInt32(entry.Crc);
            if (entry.Zip64)
            {
                _stream.Position = entry.Offset + 30 + Encoding.ASCII.GetByteCount(entry.PartName) + 4;
                WriteUInt64((ulong)entry.Size);
                WriteUInt64((ulong)entry.CompressedSize);
            }
            else
            {
                WriteUInt32((uint)entry.CompressedSize);
                WriteUInt32((uint)entry.Size);
            }

            _stream.Position = end;
            source.Position = start;
            _entries.Add(entry);
        }

        private static int ReadBlock(Stream source, byte[] buffer)
        {
            var total = 0;
            int read;
            while (total < buffer.Length && (read = source.Read(buffer, total, buffer.Length - total)) > 0)
            {
                total += read;
            }

            return total;
        }

        private void ExtractEntry(ZipEntry entry, string filePath)
        {
            var position = _stream.Position;
            try
            {
                var data = new byte[entry.CompressedSize];
                _stream.Position = entry.Offset + entry.LfhSize;
                _stream.ReadExactly(data, 0, data.Length);
                using (var compressed = new MemoryStream(data))
                using (var content = entry.Method == 8 ? new DeflateStream(compressed, CompressionMode.Decompress) : (Stream)compressed)
                using (var file = File.Create(filePath))
                {
                    content.CopyTo(file);
                }
            }
            finally
            {
                _stream.Position = position;
            }
        }

        private Stream CreateBlockMap()
        {
            var stream = new MemoryStream();
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("BlockMap", BlockMapNamespace);
                writer.WriteAttributeString("HashMethod", HashMethods[_settings.HashAlgorithm]);
                foreach (var entry in _entries.Where(e => e.InBlockMap))
                {
                    writer.WriteStartElement("File", BlockMapNamespace);
                    writer.WriteAttributeString("Name", entry.Name);
                    writer.WriteAttributeString("Size", entry.Size.ToString());
                    writer.WriteAttributeString("LfhSize", entry.LfhSize.ToString());
                    foreach (var block in entry.Blocks)
                    {
                        writer.WriteStartElement("Block", BlockMapNamespace);
                        writer.WriteAttributeString("Hash", block.Hash);
                        if (block.Size.HasValue)
                        {
                            writer.WriteAttributeString("Size", block.Size.Value.ToString());
                        }

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            stream.Position = 0;
            return stream;
        }

        private Stream CreateContentTypes()
        {
            var stream = new MemoryStream();
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Types", ContentTypesNamespace);
                var payload = _entries.Where(e => e.Name != ManifestName && e.Name != BlockMapName).ToList();
                foreach (var extension in payload.Select(e => Path.GetExtension(e.PartName).TrimStart('.').ToLowerInvariant()).Where(ext => ext.Length > 0).Distinct())
                {
                    writer.WriteStartElement("Default", ContentTypesNamespace);
                    writer.WriteAttributeString("Extension", extension);
                    writer.WriteAttributeString("ContentType", ContentTypes.TryGetValue(extension, out var contentType) ? contentType : "application/octet-stream");
                    writer.WriteEndElement();
                }

                foreach (var entry in payload.Where(e => Path.GetExtension(e.PartName).Length <= 1))
                {
                    WriteOverride(writer, entry.PartName, "application/octet-stream");
                }

                WriteOverride(writer, ManifestName, "application/vnd.ms-appx.manifest+xml");
                if (_settings.GenerateBlockMap)
                {
                    WriteOverride(writer, BlockMapName, "application/vnd.ms-appx.blockmap+xml");
                }

                writer.WriteEndElement();
            }

            stream.Position = 0;
            return stream;
        }

        private static void WriteOverride(XmlWriter writer, string partName, string contentType)
        {
            writer.WriteStartElement("Override", ContentTypesNamespace);
            writer.WriteAttributeString("PartName", "/" + partName);
            writer.WriteAttributeString("ContentType", contentType);
            writer.WriteEndElement();
        }

        private void WriteLocalHeader(ZipEntry entry)
        {
            var name = Encoding.ASCII.GetBytes(entry.PartName);
            WriteUInt32(0x04034b50);
            WriteUInt16((ushort)(entry.Zip64 ? 45 : 20));
            WriteUInt16(0);
            WriteUInt16(entry.Method);
            WriteUInt16(DosTime(_timestamp));
            WriteUInt16(DosDate(_timestamp));
            WriteUInt32(0);
            WriteUInt32(entry.Zip64 ? uint.MaxValue : 0);
            WriteUInt32(entry.Zip64 ? uint.MaxValue : 0);
            WriteUInt16((ushort)name.Length);
            WriteUInt16((ushort)(entry.Zip64 ? 20 : 0));
            _stream.Write(name, 0, name.Length);
            if (entry.Zip64)
            {
                WriteUInt16(0x0001);
                WriteUInt16(16);
                WriteUInt64(0);
                WriteUInt64(0);
            }
        }

        /// <summary>
        /// The central directory, then the Zip64 end records and the end record; sizes and offsets
        /// too large for 32 bits are given in the Zip64 fields only.
        /// </summary>
        private void WriteCentralDirectory()
        {
            var directoryOffset = _stream.Position;
            foreach (var entry in _entries)
            {
                var name = Encoding.ASCII.GetBytes(entry.PartName);
                var sizeOverflow = entry.Zip64 || entry.Size >= uint.MaxValue || entry.CompressedSize >= uint.MaxValue;
                var offsetOverflow = entry.Offset >= uint.MaxValue;
                var extraLength = (sizeOverflow ? 16 : 0) + (offsetOverflow ? 8 : 0);

                WriteUInt32(0x02014b50);
                WriteUInt16(45);
                WriteUInt16((ushort)(entry.Zip64 ? 45 : 20));
                WriteUInt16(0);
                WriteUInt16(entry.Method);
                WriteUInt16(DosTime(_timestamp));
                WriteUInt16(DosDate(_timestamp));
                WriteUInt32(entry.Crc);
                WriteUInt32(sizeOverflow ? uint.MaxValue : (uint)entry.CompressedSize);
                WriteUInt32(sizeOverflow ? uint.MaxValue : (uint)entry.Size);
                WriteUInt16((ushort)name.Length);
                WriteUInt16((ushort)(extraLength > 0 ? extraLength + 4 : 0));
                WriteUInt16(0);
                WriteUInt16(0);
                WriteUInt16(0);
                WriteUInt32(0);
                WriteUInt32(offsetOverflow ? uint.MaxValue : (uint)entry.Offset);
                _stream.Write(name, 0, name.Length);
                if (extraLength > 0)
                {
                    WriteUInt16(0x0001);
                    WriteUInt16((ushort)extraLength);
                    if (sizeOverflow)
                    {
                        WriteUInt64((ulong)entry.Size);
                        WriteUInt64((ulong)entry.CompressedSize);
                    }

                    if (offsetOverflow)
                    {
                        WriteUInt64((ulong)entry.Offset);
                    }
                }
            }

            var directorySize = _stream.Position - directoryOffset;
            var zip64EndOffset = _stream.Position;

            WriteUInt32(0x06064b50);
            WriteUInt64(44);
            WriteUInt16(45);
            WriteUInt16(45);
            WriteUInt32(0);
            WriteUInt32(0);
            WriteUInt64((ulong)_entries.Count);
            WriteUInt64((ulong)_entries.Count);
            WriteUInt64((ulong)directorySize);
            WriteUInt64((ulong)directoryOffset);

            WriteUInt32(0x07064b50);
            WriteUInt32(0);
            WriteUInt64((ulong)zip64EndOffset);
            WriteUInt32(1);

            WriteUInt32(0x06054b50);
            WriteUInt16(0);
            WriteUInt16(0);
            WriteUInt16((ushort)Math.Min(_entries.Count, ushort.MaxValue));
            WriteUInt16((ushort)Math.Min(_entries.Count, ushort.MaxValue));
            WriteUInt32((uint)Math.Min(directorySize, uint.MaxValue));
            WriteUInt32((uint)Math.Min(directoryOffset, uint.MaxValue));
            WriteUInt16(0);
        }

        private void WriteUInt16(ushort value)
        {
            Span<byte> bytes = stackalloc byte[2];
            System.Buffers.Binary.BinaryPrimitives.WriteUInt16LittleEndian(bytes, value);
            _stream.Write(bytes);
        }

        private void WriteUInt32(uint value)
        {
            Span<byte> bytes = stackalloc byte[4];
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32LittleEndian(bytes, value);
            _stream.Write(bytes);
        }

        private void WriteUInt64(ulong value)
        {
            Span<byte> bytes = stackalloc byte[8];
            System.Buffers.Binary.BinaryPrimitives.WriteUInt64LittleEndian(bytes, value);
            _stream.Write(bytes);
        }

        private static ushort DosTime(DateTime time) => (ushort)((time.Hour << 11) | (time.Minute << 5) | (time.Second / 2));

        private static ushort DosDate(DateTime time) => (ushort)(((time.Year - 1980) << 9) | (time.Month << 5) | time.Day);

        private static CompressionLevel CompressionLevelOf(AppxPackagingInterop.APPX_COMPRESSION_OPTION option)
        {
            switch (option)
            {
                case AppxPackagingInterop.APPX_COMPRESSION_OPTION.APPX_COMPRESSION_OPTION_FAST:
                    return CompressionLevel.Fastest;
                case AppxPackagingInterop.APPX_COMPRESSION_OPTION.APPX_COMPRESSION_OPTION_MAXIMUM:
                    return CompressionLevel.SmallestSize;
                default:
                    return CompressionLevel.Optimal;
            }
        }

        /// <summary>
        /// Package paths are written with backslashes, relative to the package root, whatever
        /// separator the build machine uses: "VFS\ProgramFilesX64\App\app.exe".
        /// </summary>
        private static string NormalizePackagePath(string packagePath)
        {
            return packagePath.Replace('/', '\\').TrimStart('\\');
        }

        /// <summary>
        /// The zip entry name: the path with forward slashes and each segment percent-encoded, so
        /// "My App\a b.txt" becomes "My%20App/a%20b.txt".
        /// </summary>
        private static string ToPartName(string packagePath)
        {
            return string.Join("/", packagePath.Split('\\').Select(Uri.EscapeDataString));
        }

        private class ZipEntry
        {
            public string Name { get; set; }
            public string PartName { get; set; }
            public bool InBlockMap { get; set; }
            public ushort Method { get; set; }
            public bool Zip64 { get; set; }
            public long Offset { get; set; }
            public long LfhSize { get; set; }
            public long Size { get; set; }
            public long CompressedSize { get; set; }
            public uint Crc { get; set; }
            public List<BlockInfo> Blocks { get; } = new List<BlockInfo>();
        }

        private class BlockInfo
        {
            public BlockInfo(string hash, long? size)
            {
                Hash = hash;
                Size = size;
            }

            public string Hash { get; }
            public long? Size { get; }
        }
    }
}
