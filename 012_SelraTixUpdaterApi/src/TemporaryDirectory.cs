/*
 * Computes the updater's working paths under the common application-data folder: one folder per
 * App Id, with Downloads and Logs beneath it, plus the log file names inside Logs. It only builds
 * path strings and never creates a directory.
 */
using System;
using System.IO;
using SelraTix.Updater.Api.Config;

namespace SelraTix.Updater.Api
{
    public class TemporaryDirectory
    {
        private readonly string _rootDirectory;
        private readonly string _downloadsDirectory;
        private readonly string _logsDirectory;

        public TemporaryDirectory(UpdaterConfig config)
        {
            // Example: with App Id "MyApp" on Windows, where CommonApplicationData is usually
            // C:\ProgramData, the logs folder is C:\ProgramData\MyApp\Logs.
            _rootDirectory = GetTempFileDirectory(config.App.Id);
            _downloadsDirectory = GetTempFileDirectory(config.App.Id, "Downloads");
            _logsDirectory = GetTempFileDirectory(config.App.Id, "Logs");
        }

        public string RootDirectory
        {
            get { return _rootDirectory; }
        }

        public string DownloadsDirectory
        {
            get { return _downloadsDirectory; }
        }

        public string LogsDirectory
        {
            get { return _logsDirectory; }
        }

        public string GetInstallerLogFile(string installerName, string sessionId)
        {
            return Path.Combine(_logsDirectory, $"{installerName}-{sessionId}.log");
        }

        public string GetUpdaterLogFile(string sessionId)
        {
            // UpdaterResult.ReadFromLog builds its path with this method; for example, session
            // "abc" gives updater-abc.log.
            return Path.Combine(_logsDirectory, $"updater-{sessionId}.log");
        }

        private static string GetTempFileDirectory(string id)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), id);
        }

        private static string GetTempFileDirectory(string id, string subDirectory)
        {
            return Path.Combine(GetTempFileDirectory(id), subDirectory);
        }
    }
}
