/*
 * Collects what a file import produced: added directory rows, added and updated file rows,
 * per-path errors and a flag for registry changes. The import fills these through
 * FileImportResultBuilder and turns them into a read-only result with Build.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelraTix.Commons;
using SelraTix.Database;

namespace SelraTix.Msi.Builder
{
    /// <summary>
    /// Pairs an error message with the path it concerns.
    /// </summary>
    public class FileImportError
    {

        public FileImportError(string error, string path)
        {
            Error = error;
            Path = path;
        }

        public string Error { get; }
        public string Path { get; }
    }
        

    public class FileImportResult
    {
        public IReadOnlyCollection<MsiDataRow> AddDirectories { get; }
        public IReadOnlyCollection<MsiDataRow> AddedFiles { get; }
        public IReadOnlyCollection<MsiDataRow> UpdatedFiles { get; }
        public IReadOnlyCollection<FileImportError> Errors { get; }
        public bool RegistryModified { get; }

        /// <summary>
        /// Private, so results can only be made through the builder.
        /// </summary>
        FileImportResult(ReadOnlyCollection<MsiDataRow> addedDirectories, ReadOnlyCollection<MsiDataRow> addedFilesList, ReadOnlyCollection<MsiDataRow> updatedFilesList, ReadOnlyCollection<FileImportError> errorList, bool registryModified)
        {
            AddDirectories = addedDirectories;
            AddedFiles = addedFilesList;
            UpdatedFiles = updatedFilesList;
            Errors = errorList;
            RegistryModified = registryModified;
        }

        internal static FileImportResultBuilder Builder()
        {
            return new FileImportResultBuilder();
        }

        /// <summary>
        /// Accumulates rows and errors in registration order, duplicates included.
        /// </summary>
        internal class FileImportResultBuilder
        {
            bool _registryModified;
            private readonly List<MsiDataRow> _addedDirectories = new List<MsiDataRow>();
            private readonly List<MsiDataRow> _addedFilesList = new List<MsiDataRow>();
            private readonly List<MsiDataRow> _updatedFilesList = new List<MsiDataRow>();
            private readonly List<FileImportError> _errorList = new List<FileImportError>();

            public void RegisterAddedDirectory(MsiDataRow directory)
            {
                _addedDirectories.Add(directory);
            }

            public void RegisterAddedFile(MsiDataRow fileRow)
            {
                _addedFilesList.Add(fileRow);
            }

            public void RegisterUpdatedFile(MsiDataRow fileRow)
            {
                _updatedFilesList.Add(fileRow);
            }

            public void RegisterError(string error, string path)
            {
                _errorList.Add(new FileImportError(error, path));
            }

            public void RegisterError(FileImportError error)
            {
                _errorList.Add(error);
            }

            /// <summary>
            /// The flag can only be raised, never cleared.
            /// </summary>
            public void RegisterRegistryModified()
            {
                _registryModified = true;
            }

            /// <summary>
            /// AsReadOnly wraps the builder's lists rather than copying them, so anything
            /// registered after Build still shows up in the returned result.
            /// </summary>
            public FileImportResult Build()
            {
                return new FileImportResult(_addedDirectories.AsReadOnly(), _addedFilesList.AsReadOnly(), _updatedFilesList.AsReadOnly(), _errorList.AsReadOnly(), _registryModified);
            }
        }
    }

}
