/*
 * Opens an MSP patch file as the database when none is open. It takes the first ".msp" path given,
 * opens it, publishes the opened event, and records the file as recently opened. Unlike the MST
 * path, there is no pending event and no transform step.
 */
using System.Collections.Generic;
using System.Linq;

using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Events;

namespace SelraTix.Services
{
    public class OpenMspService : IOpenFileService
    {
        /// <summary>
        /// A static read-only list, shared by all instances and returned to callers without
        /// copying.
        /// </summary>
        private static readonly IReadOnlyCollection<string> SupportedFileExtensions = new List<string>() { ".msp" }.AsReadOnly();



        public void Open(IEnumerable<string> filePaths, ProgressCallback? progress = null)
        {
            // Only the first matching path is used; any further .msp paths are ignored.
            string? mspFilePath = OpenFileServiceHelpers.GetFilePathsForExtension(filePaths, ".msp").FirstOrDefault();
            OpenMsp(mspFilePath, progress);
        }



        public IReadOnlyCollection<string> SupportedExtension()
        {
            return SupportedFileExtensions;
        }



        public OpenFileDBState SupportedDBState()
        {
            return OpenFileDBState.Closed;
        }



        public OpenFileAction SupportedAction()
        {
            return OpenFileAction.Open;
        }



        private void OpenMsp(string mspFilePath, ProgressCallback? progress = null)
        {
            // Adds one unit per `DatabaseOpenedEvent` listener, and `OpenDatabase` receives the
            // same progress object.
            progress?.AddTotal(DependencyManager.Find<ApplicationEventManager>().CountListeners<DatabaseOpenedEvent>());
            MsiDatabaseManager.OpenDatabase(mspFilePath, progress);
            DependencyManager.Find<ApplicationEventManager>().PublishEvent(new DatabaseOpenedEvent(progress));
            DependencyManager.Find<RecentlyOpenedFileManager>().Insert(mspFilePath);
        }
    }
}
