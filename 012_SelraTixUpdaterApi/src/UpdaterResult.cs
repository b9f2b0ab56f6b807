/*
 * Recovers an update's outcome from one session's updater log when the client cannot reach the
 * updater service. ReadFromLog locates the log through a fresh UpdaterConfig and
 * TemporaryDirectory, and returns null when the log is missing or empty. Otherwise it scans the
 * log line by line: the first "Update failed. Code:" line decides the fault. Failing that, an
 * "Installation successful" line means success; otherwise the outcome is GenericError.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using SelraTix.Updater.Api.Config;

namespace SelraTix.Updater.Api
{
    public class UpdaterResult
    {
        /// <summary>
        /// Captures the word after "Code:". For example, "Update failed. Code: FilesInUse." yields
        /// FilesInUse, since \w stops at the period.
        /// </summary>
        private static readonly Regex FaultCodeMatcher = new Regex(
            @"\bUpdate failed. Code:\s*(\w+)",
            RegexOptions.Compiled);
        
        private static readonly Regex SuccessMessageMatcher = new Regex(
            @"Installation successful",
            RegexOptions.Compiled);

        private readonly UpdaterServiceFault _fault;

        private UpdaterResult(UpdaterServiceFault fault = null)
        {
            _fault = fault;
        }

        public UpdaterServiceFault Fault
        {
            get { return _fault; }
        }

        public static UpdaterResult ReadFromLog(string sessionId)
        {
            var config = new UpdaterConfig();
            var directory = new TemporaryDirectory(config);
            var updaterLogFile = directory.GetUpdaterLogFile(sessionId);
            if (File.Exists(updaterLogFile) == false)
            {
                return null;
            }

            // A file holding only whitespace passes this check, has no success line, and so ends
            // as GenericError.
            var contents = File.ReadAllText(updaterLogFile);
            if (string.IsNullOrEmpty(contents))
            {
                return null;
            }

            var hasFoundValidState = false;
            using (var reader = new StreamReader(updaterLogFile))
            {
                while (reader.EndOfStream == false)
                {
                    var line = reader.ReadLine();
                    if (string.IsNullOrEmpty(line))
                    {
                        continue;
                    }

                    if (hasFoundValidState == false)
                    {
                        hasFoundValidState = SuccessMessageMatcher.IsMatch(line);
                    }

                    // A fault line wins even when a success line came earlier, because the scan
                    // returns at the first fault without checking the flag.
                    var faultMatch = FaultCodeMatcher.Match(line);
                    if (faultMatch.Success && faultMatch.Groups.Count > 1)
                    {
                        // Enum.TryParse matches names case-sensitively and also accepts alias
                        // names and numeric text. "FilesInUse" and "9" both give
                        // ProcessConflictDetected, while "filesinuse" falls through to
                        // GenericError.
                        if (Enum.TryParse(faultMatch.Groups[1].Value, out UpdaterServiceFaultType faultType))
                        {
                            return new UpdaterResult(new UpdaterServiceFault(faultType));
                        }

                        return new UpdaterResult(new UpdaterServiceFault(UpdaterServiceFaultType.GenericError));
                    }
                }

                if (hasFoundValidState == false)
                {
                    return new UpdaterResult(new UpdaterServiceFault(UpdaterServiceFaultType.GenericError));
                }

                return new UpdaterResult();
            }
        }

        private static string GetMutexId(string fileId)
        {
            return @"Global\" + fileId + "_updater_result_mutex";
        }

        private static string GetFileId(string fileId)
        {
            return @"Global\" + fileId + "_updater_result_file";
        }
    }
}
