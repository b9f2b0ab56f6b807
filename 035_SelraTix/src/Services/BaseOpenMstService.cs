/*
 * Opens an MSI database and then applies an MST transform to it. Subclasses supply `Open` and the
 * extension list, and every subclass reports the Closed database state and the Open action.
 * `OpenMsiAndApplyMst` runs these steps in order: it sizes the progress total, opens the MSI,
 * publishes a pending-transform event, applies the transform, publishes the opened event, and
 * records both files as recently opened. If the transform fails, the database is closed and the
 * exception is rethrown.
 */
using System.Collections.Generic;
using System.IO;

using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Events;



namespace SelraTix.Services
{
    public abstract class BaseOpenMstService : IOpenFileService
    {
        public abstract void Open(IEnumerable<string> filePaths, ProgressCallback? progress = null);



        public abstract IReadOnlyCollection<string> SupportedExtension();



        public OpenFileDBState SupportedDBState()
        {
            return OpenFileDBState.Closed;
        }



        public OpenFileAction SupportedAction()
        {
            return OpenFileAction.Open;
        }


        protected void OpenMsiAndApplyMst(string msiFilePath, string mstFilePath, ProgressCallback? progress = null)
        {
            // The total is raised before any work starts: one unit per listener of each event
            // published below, plus one for the transform step, so 2 pending listeners and 3
            // opened listeners give 6.
            progress?.AddTotal(DependencyManager.Find<ApplicationEventManager>().CountListeners<DatabaseOpenedWithTransformPendingEvent>());
            progress?.AddTotal(DependencyManager.Find<ApplicationEventManager>().CountListeners<DatabaseOpenedEvent>());
            progress?.AddTotal(1);

            MsiDatabaseManager.OpenDatabase(msiFilePath, progress);
            // Listeners of this event run before the transform is applied, so they see the
            // untransformed database.
            DependencyManager.Find<ApplicationEventManager>().PublishEvent(new DatabaseOpenedWithTransformPendingEvent(progress));

            progress?.SetMessage("Applying transform: " + Path.GetFileName(mstFilePath));
            try
            {
                MsiDatabaseManager.GetDatabase().ApplyTransform(mstFilePath);
            }
            catch
            {
                // Closing before rethrowing leaves no database open with a failed transform, and
                // it skips the opened event and the recent-file entries.
                MsiDatabaseManager.GetDatabase().Close();
                throw;
            }
            progress?.AddProcessed();

            DependencyManager.Find<ApplicationEventManager>().PublishEvent(new DatabaseOpenedEvent(progress));
            // Both paths are recorded, the MSI first and then the MST.
            DependencyManager.Find<RecentlyOpenedFileManager>().Insert(msiFilePath);
            DependencyManager.Find<RecentlyOpenedFileManager>().Insert(mstFilePath);
        }
    }
}
