/*
 * Opens a single .msi as the current database. It is offered only when no database is open, and
 * after opening it announces the database and records it among the recent files.
 */
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Events;

namespace SelraTix.Services
{
    public class OpenMsiService : IOpenFileService
    {
        private static readonly IReadOnlyCollection<string> SupportedFileExtensions = new List<string> { ".msi" }.AsReadOnly();

        public void Open(IEnumerable<string> filePaths, ProgressCallback progress = null)
        {
            var msiFilePath = OpenFileServiceHelpers.GetFilePathsForExtension(filePaths, ".msi").FirstOrDefault();
            OpenMsi(msiFilePath, progress);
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

        private void OpenMsi(string msiFilePath, ProgressCallback progress = null)
        {
            // Adds one progress unit per DatabaseOpenedEvent listener before opening, so the event
            // published below can report against the same callback.
            progress?.AddTotal(DependencyManager.Find<ApplicationEventManager>().CountListeners<DatabaseOpenedEvent>());
            MsiDatabaseManager.OpenDatabase(msiFilePath, progress);
            DependencyManager.Find<ApplicationEventManager>().PublishEvent(new DatabaseOpenedEvent(progress));
            // Recorded last, so a file whose opening or event handling throws is not added to the
            // recent list.
            DependencyManager.Find<RecentlyOpenedFileManager>().Insert(msiFilePath);
        }
    }
}
