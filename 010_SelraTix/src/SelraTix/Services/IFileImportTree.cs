/*
 * View of imported files as directory roots, with lookup by path, import errors and a
 * PUBLIC-folder-changed flag.
 */
using System.Collections.Generic;

namespace SelraTix.Services
{
    public interface IFileImportTree
    {
        IList<DirectoryNode> Roots { get; }

        IList<FileImportError> Errors { get; }

        DirectoryNode FindDirectory(string path);

        FileInfoItem FindFile(string path);

        bool PUBLICFolderModified { get; }
    }
}
