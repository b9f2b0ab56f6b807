using System;
using System.IO;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Text;

namespace SelraTix.Msix.Builder
{
    /// <summary>
    /// Reads the application manifest embedded in an executable: the first RT_MANIFEST resource
    /// (type 24) in the PE resource directory.
    /// </summary>
    internal static class PeManifestReader
    {
        private const int ManifestResourceType = 24;

        /// <summary>
        /// The manifest text, or null when the file is not a PE image or holds no manifest.
        /// </summary>
        public static string Read(string filePath)
        {
            try
            {
                using (var stream = File.OpenRead(filePath))
                using (var peReader = new PEReader(stream))
                {
                    var resourceDirectory = peReader.PEHeaders.PEHeader?.ResourceTableDirectory ?? default;
                    if (resourceDirectory.Size == 0)
                    {
                        return null;
                    }

                    var resources = peReader.GetSectionData(resourceDirectory.RelativeVirtualAddress).GetReader();

                    // Type, then name, then language: the first entry at each level below the type.
                    var typeEntry = FindEntry(resources, 0, ManifestResourceType);
                    var nameEntry = typeEntry.HasValue ? FindEntry(resources, typeEntry.Value, null) : null;
                    var languageEntry = nameEntry.HasValue ? FindEntry(resources, nameEntry.Value, null) : null;
                    if (!languageEntry.HasValue)
                    {
                        return null;
                    }

                    // IMAGE_RESOURCE_DATA_ENTRY: the data's RVA and size.
                    resources.Offset = languageEntry.Value;
                    var dataRva = resources.ReadInt32();
                    var dataSize = resources.ReadInt32();
                    var data = peReader.GetSectionData(dataRva).GetReader();
                    var bytes = data.ReadBytes(Math.Min(dataSize, data.Length));
                    return new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd();
                }
            }
            catch (BadImageFormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the IMAGE_RESOURCE_DIRECTORY at the offset and gives the offset its entry with the id
        /// points to (the first entry when id is null), or null when there is none. Offsets are from
        /// the start of the resource section data.
        /// </summary>
        private static int? FindEntry(BlobReader resources, int directoryOffset, int? id)
        {
            resources.Offset = directoryOffset + 12;
            var count = resources.ReadUInt16() + resources.ReadUInt16();
            for (var i = 0; i < count; i++)
            {
                var name = resources.ReadUInt32();
                var offset = resources.ReadUInt32();
                if (id == null || name == id.Value)
                {
                    // The high bit marks a subdirectory; a leaf points to a data entry.
                    return (int)(offset & 0x7FFFFFFF);
                }
            }

            return null;
        }
    }
}
