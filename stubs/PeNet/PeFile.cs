// Stand-in for PeNet.PeFile (package PeNet, not served here). Reads the PE headers of a file into memory:
// the section headers, the optional header with its data directories, and the raw bytes. Setting a data
// directory's VirtualAddress or Size writes into RawFile, as PeNet does, so RawFile.ToArray() gives the
// patched image. Only what the MSIX builder uses is here.
using System;
using System.IO;
using PeNet.FileParser;
using PeNet.Header.Pe;

namespace PeNet
{
    public class PeFile
    {
        public PeFile(string peFile)
            : this(File.ReadAllBytes(peFile))
        {
        }

        public PeFile(byte[] buff)
        {
            var file = new BufferFile(buff);
            RawFile = file;

            // DOS header: "MZ", then e_lfanew at 0x3C points to the "PE\0\0" signature.
            if (buff.Length < 0x40 || file.ReadUShort(0) != 0x5A4D)
            {
                throw new InvalidDataException("Not a PE file: no DOS header.");
            }

            var ntOffset = (long)file.ReadUInt(0x3C);
            if (ntOffset + 24 > buff.Length || file.ReadUInt(ntOffset) != 0x00004550)
            {
                throw new InvalidDataException("Not a PE file: no PE signature.");
            }

            // IMAGE_FILE_HEADER follows the signature; the optional header follows the file header.
            var fileHeaderOffset = ntOffset + 4;
            var numberOfSections = file.ReadUShort(fileHeaderOffset + 2);
            var sizeOfOptionalHeader = file.ReadUShort(fileHeaderOffset + 16);
            var optionalHeaderOffset = fileHeaderOffset + 20;

            ImageNtHeaders = new ImageNtHeaders(new ImageOptionalHeader(file, optionalHeaderOffset));

            var sectionOffset = optionalHeaderOffset + sizeOfOptionalHeader;
            ImageSectionHeaders = new ImageSectionHeader[numberOfSections];
            for (var i = 0; i < numberOfSections; i++)
            {
                ImageSectionHeaders[i] = new ImageSectionHeader(file, sectionOffset + i * 40L);
            }
        }

        public IRawFile RawFile { get; }

        public ImageNtHeaders ImageNtHeaders { get; }

        public ImageSectionHeader[] ImageSectionHeaders { get; }
    }
}

namespace PeNet.FileParser
{
    public interface IRawFile
    {
        byte[] ToArray();
    }

    internal class BufferFile : IRawFile
    {
        private readonly byte[] _buffer;

        public BufferFile(byte[] buffer)
        {
            _buffer = buffer;
        }

        public byte[] ToArray() => (byte[])_buffer.Clone();

        internal ushort ReadUShort(long offset) => BitConverter.ToUInt16(_buffer, checked((int)offset));

        internal uint ReadUInt(long offset) => BitConverter.ToUInt32(_buffer, checked((int)offset));

        internal void WriteUInt(long offset, uint value) => BitConverter.TryWriteBytes(_buffer.AsSpan(checked((int)offset), 4), value);
    }
}

namespace PeNet.Header.Pe
{
    public class ImageNtHeaders
    {
        internal ImageNtHeaders(ImageOptionalHeader optionalHeader)
        {
            OptionalHeader = optionalHeader;
        }

        public ImageOptionalHeader OptionalHeader { get; }
    }

    public class ImageOptionalHeader
    {
        internal ImageOptionalHeader(BufferFile file, long offset)
        {
            // PE32 (0x10B) keeps the data directories at 96 bytes into the optional header, PE32+ (0x20B)
            // at 112; NumberOfRvaAndSizes is the field just before them.
            var magic = file.ReadUShort(offset);
            var directoriesOffset = offset + (magic == 0x20B ? 112 : 96);
            var count = file.ReadUInt(directoriesOffset - 4);
            DataDirectory = new ImageDataDirectory[Math.Min(count, 16u)];
            for (var i = 0; i < DataDirectory.Length; i++)
            {
                DataDirectory[i] = new ImageDataDirectory(file, directoriesOffset + i * 8L);
            }
        }

        public ImageDataDirectory[] DataDirectory { get; }
    }

    public class ImageDataDirectory
    {
        private readonly BufferFile _file;
        private readonly long _offset;

        internal ImageDataDirectory(BufferFile file, long offset)
        {
            _file = file;
            _offset = offset;
        }

        public uint VirtualAddress
        {
            get => _file.ReadUInt(_offset);
            set => _file.WriteUInt(_offset, value);
        }

        public uint Size
        {
            get => _file.ReadUInt(_offset + 4);
            set => _file.WriteUInt(_offset + 4, value);
        }
    }

    public class ImageSectionHeader
    {
        private readonly BufferFile _file;
        private readonly long _offset;

        internal ImageSectionHeader(BufferFile file, long offset)
        {
            _file = file;
            _offset = offset;
        }

        // IMAGE_SECTION_HEADER: 8-byte name, VirtualSize, then VirtualAddress at offset 12.
        public uint VirtualAddress => _file.ReadUInt(_offset + 12);
    }
}
