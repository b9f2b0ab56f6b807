using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection.PortableExecutable;
using System.Text;

namespace SelraTix.Commons;

/// <summary>
/// Reads icons and images in managed code, without the Windows shell: an .ico file is taken as it
/// is, a PNG is wrapped as an .ico, and the icons of an .exe or .dll are rebuilt from its
/// RT_GROUP_ICON/RT_ICON resources, the way Windows stores them. Icon images are turned into PNG
/// by a small decoder for the bitmap formats icons use; JPEG and GIF cannot be converted here.
/// </summary>
public static class IconExtractor
{
    private const int RT_ICON = 3;
    private const int RT_GROUP_ICON = 14;

    private static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

    /// <summary>
    /// The icon at position in the file as .ico data, or null when the file is missing, unreadable
    /// or holds no such icon. For an .ico file the whole file is returned and position is ignored;
    /// a .png file is returned wrapped as a one-image .ico.
    /// In an .exe/.dll a non-negative position counts the icon groups in resource order, and a
    /// negative one selects the group by resource id (-101 picks id 101).
    /// </summary>
    public static MemoryStream ExtractIconAtPosition(string filePath, int position)
    {
        var data = ReadFile(filePath);
        return data == null ? null : ExtractIcon(data, position);
    }

    /// <summary>
    /// Same as ExtractIconAtPosition.
    /// </summary>
    public static MemoryStream ExtractIconAsStream(string filePath, int index)
    {
        return ExtractIconAtPosition(filePath, index);
    }

    /// <summary>
    /// As ExtractIconAtPosition, for .ico or .exe/.dll data read from the stream's current
    /// position; the stream is not closed.
    /// </summary>
    public static MemoryStream ExtractIconAsStream(Stream stream, int index = 0)
    {
        if (stream == null)
        {
            return null;
        }

        using var buffer = new MemoryStream();
        stream.CopyTo(buffer);
        return ExtractIcon(buffer.ToArray(), index);
    }

    /// <summary>
    /// The image in the file: a PNG, JPEG, GIF or BMP file is returned as it is, for other files
    /// the icon at index as .ico data (see ExtractIconAtPosition). Null when there is none.
    /// </summary>
    public static MemoryStream ExtractImageAsStream(string filePath, int index)
    {
        var data = ReadFile(filePath);
        if (data == null)
        {
            return null;
        }

        return IsPng(data) || IsJpeg(data) || IsGif(data) || IsBmp(data) ? new MemoryStream(data) : ExtractIcon(data, index);
    }

    /// <summary>
    /// Turns image data into PNG, telling the format by its leading signature bytes rather than by
    /// a file name: PNG is returned unchanged, of an .ico the largest image is taken (as it is when
    /// stored as PNG, else converted), and a BMP is converted. Null or empty data is returned as
    /// is; JPEG, GIF and unknown data throw NotSupportedException.
    /// </summary>
    public static byte[] ImageToPngWithSignatureCorrection(byte[] image)
    {
        if (image == null || image.Length == 0 || IsPng(image))
        {
            return image;
        }

        if (IsIco(image, allowCursor: true))
        {
            return IcoToPng(image);
        }

        if (IsBmp(image))
        {
            // The pixels start where the 14-byte file header says.
            return DibToPng(image, 14, BinaryPrimitives.ReadInt32LittleEndian(image.AsSpan(10)), isIconImage: false);
        }

        throw new NotSupportedException("Only PNG, ICO and BMP images can be converted to PNG here; no decoder for other formats is available.");
    }

    /// <summary>
    /// Same as ImageToPngWithSignatureCorrection.
    /// </summary>
    public static byte[] ImageToPng(byte[] image)
    {
        return ImageToPngWithSignatureCorrection(image);
    }

    private static byte[] ReadFile(string filePath)
    {
        if (filePath.IsEmpty() || !File.Exists(filePath))
        {
            return null;
        }

        try
        {
            return File.ReadAllBytes(filePath);
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            return null;
        }
    }

    private static MemoryStream ExtractIcon(byte[] data, int position)
    {
        if (IsIco(data, allowCursor: false))
        {
            return new MemoryStream(data);
        }

        if (IsPng(data) && data.Length >= 24)
        {
            return new MemoryStream(PngToIco(data));
        }

        try
        {
            var icon = ExtractIconFromPe(data, position);
            return icon == null ? null : new MemoryStream(icon);
        }
        catch (Exception e) when (e is BadImageFormatException || e is ArgumentException || e is IndexOutOfRangeException || e is InvalidOperationException)
        {
            // Not a PE image, or its resources are damaged.
            return null;
        }
    }

    /// <summary>
    /// Rebuilds an .ico file from an icon group: the group has the .ico header and 14-byte entries
    /// ending in an RT_ICON id, where the file has 16-byte entries ending in size and offset.
    /// </summary>
    private static byte[] ExtractIconFromPe(byte[] data, int position)
    {
        var headers = new PEHeaders(new MemoryStream(data, false));
        if (headers.PEHeader == null || !headers.TryGetDirectoryOffset(headers.PEHeader.ResourceTableDirectory, out var root))
        {
            return null;
        }

        int RvaToOffset(int rva)
        {
            foreach (var section in headers.SectionHeaders)
            {
                if (rva >= section.VirtualAddress && rva < section.VirtualAddress + Math.Max(section.VirtualSize, section.SizeOfRawData))
                {
                    return rva - section.VirtualAddress + section.PointerToRawData;
                }
            }
            throw new BadImageFormatException("Resource data outside of all sections.");
        }

        var types = ReadResourceDirectory(data, root, root);
        var groupType = types.FirstOrDefault(t => t.Id == RT_GROUP_ICON && t.IsDirectory);
        var iconType = types.FirstOrDefault(t => t.Id == RT_ICON && t.IsDirectory);
        if (groupType.Offset == 0 || iconType.Offset == 0)
        {
            return null;
        }

        var groups = ReadResourceDirectory(data, root, groupType.Offset);
        var groupIndex = position < 0 ? groups.FindIndex(g => g.Id == -position) : position;
        if (groupIndex < 0 || groupIndex >= groups.Count)
        {
            return null;
        }

        var group = ReadResourceData(data, root, groups[groupIndex], RvaToOffset);
        var icons = ReadResourceDirectory(data, root, iconType.Offset);
        int count = BinaryPrimitives.ReadUInt16LittleEndian(group.AsSpan(4));
        var images = new List<byte[]>(count);
        for (var i = 0; i < count; i++)
        {
            int id = BinaryPrimitives.ReadUInt16LittleEndian(group.AsSpan(6 + 14 * i + 12));
            images.Add(ReadResourceData(data, root, icons.First(x => x.Id == id), RvaToOffset));
        }

        using var ico = new MemoryStream();
        using var writer = new BinaryWriter(ico);
        writer.Write(group, 0, 6);
        var offset = 6 + 16 * count;
        for (var i = 0; i < count; i++)
        {
            writer.Write(group, 6 + 14 * i, 8);
            writer.Write(images[i].Length);
            writer.Write(offset);
            offset += images[i].Length;
        }
        images.ForEach(writer.Write);
        writer.Flush();
        return ico.ToArray();
    }

    /// <summary>
    /// The entries of the resource directory at dirOffset, in stored order (named entries first,
    /// then ids ascending): the id (null for a named entry) and the file offset of the
    /// subdirectory or data entry it points to.
    /// </summary>
    private static List<(int? Id, int Offset, bool IsDirectory)> ReadResourceDirectory(byte[] data, int root, int dirOffset)
    {
        int count = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(dirOffset + 12))
                    + BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(dirOffset + 14));
        var entries = new List<(int? Id, int Offset, bool IsDirectory)>(count);
        for (var i = 0; i < count; i++)
        {
            var name = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(dirOffset + 16 + 8 * i));
            var target = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(dirOffset + 16 + 8 * i + 4));
            entries.Add(((name & 0x80000000) != 0 ? null : (int)(name & 0xFFFF), root + (int)(target & 0x7FFFFFFF), (target & 0x80000000) != 0));
        }
        return entries;
    }

    /// <summary>
    /// The bytes of a resource; under a name entry the first language is taken.
    /// </summary>
    private static byte[] ReadResourceData(byte[] data, int root, (int? Id, int Offset, bool IsDirectory) entry, Func<int, int> rvaToOffset)
    {
        while (entry.IsDirectory)
        {
            entry = ReadResourceDirectory(data, root, entry.Offset).First();
        }

        var offset = rvaToOffset(BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(entry.Offset)));
        var size = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(entry.Offset + 4));
        return data.AsSpan(offset, size).ToArray();
    }

    /// <summary>
    /// Wraps a PNG as a one-image .ico, the PNG-compressed icon form Windows reads since Vista.
    /// </summary>
    private static byte[] PngToIco(byte[] png)
    {
        var width = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16));
        var height = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20));
        using var ico = new MemoryStream();
        using var writer = new BinaryWriter(ico);
        writer.Write((ushort)0);
        writer.Write((ushort)1); // icon
        writer.Write((ushort)1); // one image
        writer.Write((byte)(width >= 256 ? 0 : width)); // 0 stands for 256 and more
        writer.Write((byte)(height >= 256 ? 0 : height));
        writer.Write((byte)0); // no palette
        writer.Write((byte)0);
        writer.Write((ushort)1); // planes
        writer.Write((ushort)32); // bits per pixel
        writer.Write(png.Length);
        writer.Write(6 + 16);
        writer.Write(png);
        writer.Flush();
        return ico.ToArray();
    }

    private static byte[] IcoToPng(byte[] ico)
    {
        int count = BinaryPrimitives.ReadUInt16LittleEndian(ico.AsSpan(4));
        if (count == 0)
        {
            throw new NotSupportedException("The icon holds no image.");
        }

        // The largest image wins, then the one with most colours; 0 in the entry means 256.
        var best = Enumerable.Range(0, count)
                             .Select(i => 6 + 16 * i)
                             .OrderByDescending(e => (ico[e] == 0 ? 256 : ico[e]) * (ico[e + 1] == 0 ? 256 : ico[e + 1]))
                             .ThenByDescending(e => BinaryPrimitives.ReadUInt16LittleEndian(ico.AsSpan(e + 6)))
                             .First();
        var image = ico.AsSpan(BinaryPrimitives.ReadInt32LittleEndian(ico.AsSpan(best + 12)), BinaryPrimitives.ReadInt32LittleEndian(ico.AsSpan(best + 8))).ToArray();
        if (IsPng(image))
        {
            return image;
        }

        var header = BinaryPrimitives.ReadInt32LittleEndian(image);
        var bitCount = BinaryPrimitives.ReadUInt16LittleEndian(image.AsSpan(14));
        return DibToPng(image, 0, header + 4 * PaletteSize(image, 0, bitCount), isIconImage: true);
    }

    private static int PaletteSize(byte[] dib, int start, int bitCount)
    {
        if (bitCount > 8)
        {
            return 0;
        }

        var used = BinaryPrimitives.ReadInt32LittleEndian(dib.AsSpan(start + 32));
        return used != 0 ? used : 1 << bitCount;
    }

    /// <summary>
    /// Decodes an uncompressed device-independent bitmap of 1, 4, 8, 24 or 32 bits per pixel into
    /// an RGBA PNG. An icon image stores twice its height and an AND mask after the pixels that
    /// marks transparent pixels; its alpha channel is used instead when a 32-bit image has one.
    /// </summary>
    private static byte[] DibToPng(byte[] data, int start, int pixelOffset, bool isIconImage)
    {
        var headerSize = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(start));
        var width = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(start + 4));
        var height = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(start + 8));
        int bitCount = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(start + 14));
        var compression = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(start + 16));
        // BI_RGB, or BI_BITFIELDS with the usual BGRA layout of 32-bit images.
        if ((compression != 0 && !(compression == 3 && bitCount == 32)) || bitCount is not (1 or 4 or 8 or 24 or 32))
        {
            throw new NotSupportedException($"Bitmaps with {bitCount} bits per pixel and compression {compression} cannot be converted here.");
        }

        var topDown = height < 0;
        height = Math.Abs(height) / (isIconImage ? 2 : 1);
        var paletteOffset = start + headerSize;
        var stride = (width * bitCount + 31) / 32 * 4;
        var maskOffset = pixelOffset + stride * height;
        var maskStride = (width + 31) / 32 * 4;
        var hasMask = isIconImage && maskOffset + maskStride * height <= data.Length;

        var rgba = new byte[width * height * 4];
        var hasAlpha = false;
        for (var y = 0; y < height; y++)
        {
            var sourceRow = topDown ? y : height - 1 - y;
            var row = pixelOffset + sourceRow * stride;
            for (var x = 0; x < width; x++)
            {
                var target = (y * width + x) * 4;
                int pixel;
                switch (bitCount)
                {
                    case 32:
                        pixel = row + x * 4;
                        rgba[target] = data[pixel + 2];
                        rgba[target + 1] = data[pixel + 1];
                        rgba[target + 2] = data[pixel];
                        rgba[target + 3] = data[pixel + 3];
                        hasAlpha |= data[pixel + 3] != 0;
                        continue;
                    case 24:
                        pixel = row + x * 3;
                        break;
                    default:
                        var bits = data[row + x * bitCount / 8];
                        var index = (bits >> (8 - bitCount - x * bitCount % 8)) & ((1 << bitCount) - 1);
                        pixel = paletteOffset + index * 4;
                        break;
                }
                rgba[target] = data[pixel + 2];
                rgba[target + 1] = data[pixel + 1];
                rgba[target + 2] = data[pixel];
            }
        }

        if (!hasAlpha)
        {
            for (var y = 0; y < height; y++)
            {
                var maskRow = maskOffset + (topDown ? y : height - 1 - y) * maskStride;
                for (var x = 0; x < width; x++)
                {
                    var transparent = hasMask && (data[maskRow + x / 8] & (0x80 >> (x % 8))) != 0;
                    rgba[(y * width + x) * 4 + 3] = transparent ? (byte)0 : (byte)255;
                }
            }
        }

        return EncodePng(width, height, rgba);
    }

    private static byte[] EncodePng(int width, int height, byte[] rgba)
    {
        using var png = new MemoryStream();
        png.Write(PngSignature);

        var header = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(header, width);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
        header[8] = 8; // bits per channel
        header[9] = 6; // RGBA
        WriteChunk(png, "IHDR", header);

        using (var compressed = new MemoryStream())
        {
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, leaveOpen: true))
            {
                for (var y = 0; y < height; y++)
                {
                    zlib.WriteByte(0); // filter type None
                    zlib.Write(rgba, y * width * 4, width * 4);
                }
            }
            WriteChunk(png, "IDAT", compressed.ToArray());
        }

        WriteChunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    private static void WriteChunk(Stream png, string type, byte[] content)
    {
        var number = new byte[4];
        BinaryPrimitives.WriteInt32BigEndian(number, content.Length);
        png.Write(number);
        var typeBytes = Encoding.ASCII.GetBytes(type);
        png.Write(typeBytes);
        png.Write(content);
        BinaryPrimitives.WriteUInt32BigEndian(number, Crc32(typeBytes.Concat(content)));
        png.Write(number);
    }

    private static readonly uint[] CrcTable = Enumerable.Range(0, 256).Select(n =>
    {
        var c = (uint)n;
        for (var k = 0; k < 8; k++)
        {
            c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
        }
        return c;
    }).ToArray();

    private static uint Crc32(IEnumerable<byte> bytes)
    {
        var crc = 0xFFFFFFFF;
        foreach (var b in bytes)
        {
            crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
        }
        return crc ^ 0xFFFFFFFF;
    }

    private static bool IsPng(byte[] data) => data.AsSpan().StartsWith(PngSignature);

    private static bool IsIco(byte[] data, bool allowCursor) =>
        data.Length >= 6 && data[0] == 0 && data[1] == 0 && (data[2] == 1 || (allowCursor && data[2] == 2)) && data[3] == 0;

    private static bool IsBmp(byte[] data) => data.Length >= 14 && data[0] == 'B' && data[1] == 'M';

    private static bool IsJpeg(byte[] data) => data.Length >= 3 && data[0] == 0xFF && data[1] == 0xD8 && data[2] == 0xFF;

    private static bool IsGif(byte[] data) => data.AsSpan().StartsWith("GIF8"u8);
}
