/*
 * Applies one .mst transform to the database that is already open by passing its path to the
 * ApplyTransformCommand of MenuCommands. It is offered only as an Apply action while a database is
 * open, and it works only through OpenAsync.
 */
using SelraTix.Commands;
using SelraTix.Commons;

namespace SelraTix.Services
{
    public class ApplyMstService : IOpenAsyncFileService
    {
        private static readonly IReadOnlyCollection<string> SupportedFileExtensions = new List<string> { ".mst" }.AsReadOnly();

        public void Open(IEnumerable<string> filePaths, ProgressCallback progress = null)
        {
            // The synchronous entry point always throws, so callers must check for
            // IOpenAsyncFileService and await OpenAsync instead.
            throw new InvalidOperationException("Use OpenAsync.");
        }

        public async Task OpenAsync(IEnumerable<string> filePaths)
        {
            var mstFilePath = OpenFileServiceHelpers.GetFilePathsForExtension(filePaths, ".mst").FirstOrDefault();
            if (!string.IsNullOrEmpty(mstFilePath))
            {
                await DependencyManager.Find<MenuCommands>().ApplyTransformCommand.ExecuteAsync(mstFilePath);
            }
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
