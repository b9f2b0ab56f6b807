/*
 * Splits a recently opened file path once, at construction, into the full path, its file name and
 * its directory name, all read-only.
 */
using System;
using System.IO;

namespace SelraTix.Models
{
    public class RecentlyOpenedFileModel
    {
        public RecentlyOpenedFileModel(String path)
        {
            this.Path = path;
            this.FileName = System.IO.Path.GetFileName(path);
            this.DirectoryName = System.IO.Path.GetDirectoryName(path);
        }

        public String Path { get; }

        public String FileName { get; }

        public String DirectoryName { get; }
    }
}
