/*
 * Data types used by file import: tree nodes, errors, the result with its builder, and the fluent
 * settings object. Settings are created with a cabinet name and turned on through chained calls.
 * Every flag starts as false, and the single component and progress callback start as null.
 */
using System.Collections.Generic;
using System.IO;

using SelraTix.Commons;
using SelraTix.Database;

namespace SelraTix.Services
{
	/// <summary>
	/// Tree node for one directory of the import. DirectoryName is the last segment of the on-disk
	/// path, and AddDirectory uses it to name generated Directory keys and DefaultDir values.
	/// </summary>
	internal class DirectoryNode : BaseTreeNode<DirectoryNode, FileItem>
	{
		internal PathReference Path { get; }
		internal string DirectoryName { get; }

		internal DirectoryNode(PathReference path)
		{
			Path = path;
			DirectoryName = System.IO.Path.GetFileName(path.PathOnDisk);
		}
	}

	/// <summary>
	/// One failed item: the exception message and the on-disk path of the file that could not be
	/// copied.
	/// </summary>
	public class FileImportError
	{
		public string Error { get; }
		public string Path { get; }

		public FileImportError(string error, string path)
		{
			Error = error;
			Path = path;
		}
	}

	/// <summary>
	/// Read-only view of what an import changed. It can only be built through
	/// FileImportResultBuilder.
	/// </summary>
	public class FileImportResult
	{
		internal IReadOnlyCollection<MsiDataRow> AddDirectories { get; }
		internal IReadOnlyCollection<MsiDataRow> AddedFiles { get; }
		/// <summary>
		/// UpdatedFiles holds existing File rows that were only given new sequence numbers in
		/// update mode.
		/// </summary>
		internal IReadOnlyCollection<MsiDataRow> UpdatedFiles { get; }
		internal IReadOnlyCollection<FileImportError> Errors { get; }

		FileImportResult(IReadOnlyCollection<MsiDataRow> addedDirectories,
						 IReadOnlyCollection<MsiDataRow> addedFilesList,
						 IReadOnlyCollection<MsiDataRow> updatedFilesList,
						 IReadOnlyCollection<FileImportError> errorList)
		{
			AddDirectories = addedDirectories;
			AddedFiles = addedFilesList;
			UpdatedFiles = updatedFilesList;
			Errors = errorList;
		}

		internal static FileImportResultBuilder Builder()
		{
			return new FileImportResultBuilder();
		}

		internal class FileImportResultBuilder
		{
			/// <summary>
			/// Collects rows in the order they are registered while the import runs.
			/// </summary>
			private readonly List<MsiDataRow> _addedDirectories = new();
			private readonly List<MsiDataRow> _addedFilesList = new();
			private readonly List<MsiDataRow> _updatedFilesList = new();
			private readonly List<FileImportError> _errorList = new();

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
			/// Build hands over the builder's own lists, so anything registered afterwards also
			/// shows up in the built result.
			/// </summary>
			public FileImportResult Build()
			{
				return new FileImportResult(_addedDirectories, _addedFilesList, _updatedFilesList, _errorList);
			}
		}
	}

	public class FileImportSettings
	{
		/// <summary>
		/// CabName selects the Media row whose LastSequence sets where new sequence numbers start.
		/// </summary>
		public string CabName { get; }
		public bool HandleShortcuts { get; private set; }
		public bool HandleIniFiles { get; private set; }
		public bool HandlePerUserFiles { get; private set; }
		/// <summary>
		/// When on, AddFiles gives new sequence numbers to the File rows of an already imported
		/// path instead of adding new rows. EnableUpdateExistingFiles and SetUpdateExistingFiles
		/// both set this flag.
		/// </summary>
		public bool UpdateExistingFiles { get; private set; }
		/// <summary>
		/// Name of a component that should take every regular file. If the name is not in the
		/// Component table, it is ignored.
		/// </summary>
		public string SingleComponent { get; private set; }
		public ProgressCallback ProgressCallback { get; private set; }

		FileImportSettings(string cabName)
		{
			CabName = cabName;
		}

		public static FileImportSettings Create(string cabName)
		{
			return new(cabName);
		}

		public FileImportSettings EnableHandleShortcuts()
		{
			HandleShortcuts = true;
			return this;
		}

		public FileImportSettings EnableHandleIniFiles()
		{
			HandleIniFiles = true;
			return this;
		}

		public FileImportSettings EnableHandlePerUserFiles()
		{
			HandlePerUserFiles = true;
			return this;
		}

		public FileImportSettings EnableUpdateExistingFiles()
		{
			UpdateExistingFiles = true;
			return this;
		}

		public FileImportSettings SetUpdateExistingFiles(bool updateExistingFiles)
		{
			UpdateExistingFiles = updateExistingFiles;
			return this;
		}

		public FileImportSettings SetSingleComponent(string componentName)
		{
			SingleComponent = componentName;
			return this;
		}

		public FileImportSettings SetProgressCallback(ProgressCallback progressCallback)
		{
			ProgressCallback = progressCallback;
			return this;
		}
	}
}
