using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database.Exceptions;

namespace SelraTix.Database.Services
{
    /// <summary>
    /// Builds and extracts the cabinets named in the Media table with the gcab command (Debian
    /// package gcab). Cabinet entries are named by File key, in File sequence order; the files
    /// themselves are the package's uncompressed source files (MsiDatabase.GetSourcePath). A
    /// cabinet name starting with "#" is stored in the package's _Streams table, any other beside
    /// the package.
    /// </summary>
    internal class CabService : ICabService
    {
        private const string GcabCommand = "gcab";

        private readonly MsiDatabase _database;

        internal CabService(MsiDatabase database)
        {
            _database = database;
        }

        /// <summary>
        /// Extracts every file of the cabinet to its source path; the callback gets each path.
        /// </summary>
        public void ExtractCab(string cabinetNameInMediaTable, Action<string> extractCabsbCallback = null)
        {
            ExtractFromCab(cabinetNameInMediaTable, null, extractCabsbCallback);
        }

        public void ExtractCabs(IEnumerable<string> cabinetNamesInMediaTable, Action<string> extractCabsCallback = null)
        {
            foreach (string cabinetName in cabinetNamesInMediaTable)
            {
                ExtractCab(cabinetName, extractCabsCallback);
            }
        }

        /// <summary>
        /// Extracts the files to their source paths from the cabinets that hold them; files whose
        /// media has no cabinet are left as they are.
        /// </summary>
        public void ExtractFiles(IEnumerable<string> fileKeys)
        {
            MsiDataTable fileTable = _database.FindTable(MsiDatabaseConstants.FileTable);
            List<MsiDataRow> mediaRows = _database.FindTable(MsiDatabaseConstants.MediaTable)?.Rows
                .OrderBy(x => x[MsiDatabaseConstants.LastSequenceColumn].Value.ToInt()).ToList() ?? new List<MsiDataRow>();

            var filesByCabinet = new MultiMap<string, string>();

            foreach (string fileKey in fileKeys)
            {
                MsiDataRow fileRow = fileTable?.FindRows().Where(MsiDatabaseConstants.FileColumn, fileKey).GetSingleResult();

                if (fileRow == null)
                {
                    throw new ExtractFilesException("File `" + fileKey + "` is not in the File table.");
                }

                int sequence = fileRow[MsiDatabaseConstants.SequenceColumn].Value.ToInt();
                string cabinetName = mediaRows.FirstOrDefault(x => x[MsiDatabaseConstants.LastSequenceColumn].Value.ToInt() >= sequence)?[MsiDatabaseConstants.CabinetColumn].ValueAsString();

                if (cabinetName.IsNotEmpty())
                {
                    filesByCabinet.Put(cabinetName, fileKey);
                }
            }

            foreach (string cabinetName in filesByCabinet.Keys.ToList())
            {
                ExtractFromCab(cabinetName, new HashSet<string>(filesByCabinet[cabinetName]), null);
            }
        }

        public void Build(IEnumerable<CabBuildRequest> buildRequestCollection, ProgressCallback callback = null)
        {
            foreach (CabBuildRequest buildRequest in buildRequestCollection.ToList())
            {
                Build(buildRequest, callback);
            }
        }

        /// <summary>
        /// Packs the files of the media row's sequence range (after the previous media row's
        /// LastSequence, up to its own) into its cabinet, compressed with MSZIP unless the level is
        /// None. A non-compressed request builds nothing. Each request gives one cabinet:
        /// CabSizeInBytes is not applied.
        /// </summary>
        public void Build(CabBuildRequest buildRequest, ProgressCallback callback = null)
        {
            if (buildRequest.BuildMethod == CabBuildMethod.Noncompressed)
            {
                return;
            }

            MsiDataRow mediaRow = buildRequest.MediaRow;
            string cabinetName = buildRequest.CabName;
            int lastSequence = mediaRow[MsiDatabaseConstants.LastSequenceColumn].Value.ToInt();
            int firstSequence = mediaRow.Table.Rows
                .Where(x => !ReferenceEquals(x, mediaRow))
                .Select(x => x[MsiDatabaseConstants.LastSequenceColumn].Value.ToInt())
                .Where(x => x < lastSequence)
                .DefaultIfEmpty(0)
                .Max() + 1;

            List<MsiDataRow> fileRows = (_database.FindTable(MsiDatabaseConstants.FileTable)?.Rows ?? new List<MsiDataRow>())
                .Where(x => x[MsiDatabaseConstants.SequenceColumn].Value.ToInt() >= firstSequence && x[MsiDatabaseConstants.SequenceColumn].Value.ToInt() <= lastSequence)
                .OrderBy(x => x[MsiDatabaseConstants.SequenceColumn].Value.ToInt())
                .ToList();

            _database.RefreshSourcePathCache();
            var sourcePaths = fileRows.ToDictionary(
                x => x[MsiDatabaseConstants.FileColumn].ValueAsString(),
                x => _database.GetSourcePath(x[MsiDatabaseConstants.FileColumn].ValueAsString(), true));

            List<string> missingFiles = sourcePaths.Values.Where(x => !File.Exists(x)).ToList();

            if (missingFiles.IsNotEmpty())
            {
                throw new CabBuildFilesNotFoundException(missingFiles);
            }

            callback?.SetMessage("Building cabinet " + cabinetName + "...");
            callback?.AddTotal(fileRows.Count);

            string workDirectory = CreateTempDirectory();

            try
            {
                string stageDirectory = Path.Combine(workDirectory, "files");
                string cabPath = Path.Combine(workDirectory, "cabinet.cab");
                Directory.CreateDirectory(stageDirectory);

                // Entries take their names from the staged links, so each file is linked under its
                // File key.
                foreach (KeyValuePair<string, string> sourcePath in sourcePaths)
                {
                    File.CreateSymbolicLink(Path.Combine(stageDirectory, sourcePath.Key), Path.GetFullPath(sourcePath.Value));
                }

                var arguments = new List<string> { "-c" };

                if (buildRequest.CompressionLevel != CompressionLevel.None)
                {
                    arguments.Add("-z");
                }

                arguments.Add(cabPath);
                arguments.AddRange(sourcePaths.Keys);
                RunGcab(stageDirectory, arguments);
                callback?.AddProcessed(fileRows.Count);

                StoreCabinet(cabinetName, cabPath);
            }
            finally
            {
                Directory.Delete(workDirectory, true);
            }
        }

        private void ExtractFromCab(string cabinetName, ISet<string> fileKeys, Action<string> callback)
        {
            string workDirectory = CreateTempDirectory();

            try
            {
                string cabPath = Path.Combine(workDirectory, "cabinet.cab");
                string extractDirectory = Path.Combine(workDirectory, "files");
                Directory.CreateDirectory(extractDirectory);

                CopyCabinetTo(cabinetName, cabPath);
                RunGcab(workDirectory, new List<string> { "-x", "-C", extractDirectory, cabPath });

                MsiDataTable fileTable = _database.FindTable(MsiDatabaseConstants.FileTable);
                _database.RefreshSourcePathCache();

                foreach (string extractedFile in Directory.GetFiles(extractDirectory))
                {
                    string fileKey = Path.GetFileName(extractedFile);

                    if ((fileKeys != null && !fileKeys.Contains(fileKey)) ||
                        fileTable?.FindRows().Where(MsiDatabaseConstants.FileColumn, fileKey).GetSingleResult() == null)
                    {
                        continue;
                    }

                    string targetPath = _database.GetSourcePath(fileKey, true);
                    Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
                    File.Copy(extractedFile, targetPath, true);
                    callback?.Invoke(targetPath);
                }
            }
            finally
            {
                Directory.Delete(workDirectory, true);
            }
        }

        private void CopyCabinetTo(string cabinetName, string cabPath)
        {
            if (cabinetName.StartsWith("#"))
            {
                MsiDataRow streamRow = _database.FindTable(MsiDatabaseConstants.StreamsTable)?.FindRows()
                    .Where(MsiDatabaseConstants.NameColumn, cabinetName.Substring(1)).GetSingleResult();

                using (var cabStream = streamRow?[MsiDatabaseConstants.DataColumn].Value as Stream)
                {
                    if (cabStream == null)
                    {
                        throw new CabProcessingException("Cabinet " + cabinetName + " is not in the package.");
                    }

                    using (FileStream fileStream = File.Create(cabPath))
                    {
                        cabStream.CopyTo(fileStream);
                    }
                }
            }
            else
            {
                string externalCabPath = Path.Combine(Path.GetDirectoryName(_database.MsiFilePath), cabinetName);

                if (!File.Exists(externalCabPath))
                {
                    throw new CabProcessingException("Cabinet " + externalCabPath + " does not exist.");
                }

                File.Copy(externalCabPath, cabPath, true);
            }
        }

        private void StoreCabinet(string cabinetName, string cabPath)
        {
            if (cabinetName.StartsWith("#"))
            {
                string streamName = cabinetName.Substring(1);
                MsiDataTable streamsTable = _database.FindTable(MsiDatabaseConstants.StreamsTable);
                MsiDataRow cabRow = streamsTable.FindRows().Where(MsiDatabaseConstants.NameColumn, streamName).GetSingleResult();

                using (FileStream fileStream = File.OpenRead(cabPath))
                {
                    if (cabRow == null)
                    {
                        cabRow = streamsTable.CreateRow();
                        cabRow[MsiDatabaseConstants.NameColumn].Value = streamName;
                        cabRow[MsiDatabaseConstants.DataColumn].Value = fileStream;
                        streamsTable.AddRow(cabRow);
                    }
                    else
                    {
                        cabRow[MsiDatabaseConstants.DataColumn].Value = fileStream;
                    }
                }
            }
            else
            {
                File.Copy(cabPath, Path.Combine(Path.GetDirectoryName(_database.MsiFilePath), cabinetName), true);
            }
        }

        private static string CreateTempDirectory()
        {
            string directory = AppTempDirManager.GetTempFilePath();
            Directory.CreateDirectory(directory);

            return directory;
        }

        private static void RunGcab(string workingDirectory, IEnumerable<string> arguments)
        {
            var startInfo = new ProcessStartInfo(GcabCommand)
            {
                WorkingDirectory = workingDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            arguments.ForEach(startInfo.ArgumentList.Add);

            try
            {
                using (Process process = Process.Start(startInfo))
                {
                    var error = process.StandardError.ReadToEndAsync();
                    process.StandardOutput.ReadToEnd();
                    process.WaitForExit();

                    if (process.ExitCode != 0)
                    {
                        throw new CabProcessingException("gcab failed: " + error.Result.Trim());
                    }
                }
            }
            catch (Win32Exception e)
            {
                throw new CabProcessingException("The gcab command (package gcab) is needed for cabinets and could not be started: " + e.Message);
            }
        }
    }
}
