/*
 * Applies an .mst transform to the database from MsiDatabaseManager. Open passes the first .mst
 * path to ApplyMst, which sets a progress message, applies the transform, publishes
 * TransformAppliedEvent and records the path as recently opened. The other methods declare .mst
 * files, an opened database and the Apply action.
 */
using System.IO;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Events;
using System.Collections.Generic;

namespace SelraTix.Services
{
    public class ApplyMstServicecs : IOpenFilesService
    {
        private static readonly IReadOnlyCollection<string> SupportedFileExtensions = new List<string>(){".mst"}.AsReadOnly();

        public void Open(IEnumerable<string> filePaths, ProgressCallback progress = null)
        {
            // Only the first .mst path is used; with none, FirstOrDefault yields null and nothing
            // is applied.
            var mst = OpenFileServiceHelpers.GetFilePathsForExtension(filePaths, ".mst").FirstOrDefault();
            if (!string.IsNullOrEmpty(mst))
            {
                ApplyMst(mst, progress);
            }
        }

        private void ApplyMst(string mstFilePath, ProgressCallback progress = null)
        {
            progress?.SetMessage($"Applying transform: {Path.GetFileName(mstFilePath)}");
            var database = MsiDatabaseManager.GetDatabase();
            database.ApplyTransform(mstFilePath, false);
            // Reached only after ApplyTransform returns, so if it throws, no event is published
            // and no recent entry is added.
            DependencyManager.Find<ApplicationEventManager>().PublishEvent(new TransformAppliedEvent());
            DependencyManager.Find<RecentlyOpenedFileManager>().Insert(mstFilePath);
        }

        public IReadOnlyCollection<string> SupportedExtension()
        {
            return SupportedFileExtensions;
        }

        public OpenFileDBState SupportedDBState()
        {
            return OpenFileDBState.Opened;
        }

        public OpenFileAction SupportedAction()
        {
            return OpenFileAction.Apply;
        }
    }
}
