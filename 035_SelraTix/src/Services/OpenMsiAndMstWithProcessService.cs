/*
 * When a database is already open, a requested .msi plus .mst pair is opened in a new application
 * process instead of the current one.
 */
using SelraTix.Commons;

namespace SelraTix.Services
{
    public class OpenMsiAndMstWithProcessService : IOpenFileService
    {
        private static readonly IReadOnlyCollection<string> SupportedFileExtensions = new List<string> { ".msi", ".mst" }.AsReadOnly();

        public void Open(IEnumerable<string> filePaths, ProgressCallback progress = null)
        {
            var msiFilePath = OpenFileServiceHelpers.GetFilePathsForExtension(filePaths, ".msi").FirstOrDefault();
            var mstFilePath = OpenFileServiceHelpers.GetFilePathsForExtension(filePaths, ".mst").FirstOrDefault();
            // The order is fixed here as msi first, then mst, whatever order the caller gave the
            // paths in.
            OpenFileServiceHelpers.StartNewProcess(new[] { msiFilePath, mstFilePath });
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
            return OpenFileAction.Open;
        }
    }
}
