/*
 * Immutable record of one file to install: its package entry, its target file name, and the size
 * and attributes of its source.
 */
using System.IO;
using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
    internal class FileItem
    {
        internal FileItem(FileSystemEntry pathReference, long size, FileAttributes attributes)
        {
            Path = pathReference;
            // Fully qualified because the Path property below hides the type name inside this
            // class.
            FileName = SelraTix.Msi.Builder.Path.GetFileName(pathReference.TargetPath);
            Size = size;
            Attributes = attributes;
        }

        internal FileSystemEntry Path { get; }
        internal string FileName { get; }
        internal long Size { get; }
        internal FileAttributes Attributes { get; }
    }
}
