/*
 * With a database already open, a single .mst is opened in a new process. Its .msi is found beside
 * it or picked by the user, and both paths go to the new process as msi, then mst.
 */
using SelraTix.Commons;

namespace SelraTix.Services
{
    public class OpenMstWithProcessService : IOpenFileService
    {
        private static readonly IReadOnlyCollection<string> SupportedFileExtensions = new List<string> { ".mst" }.AsReadOnly();

        public void Open(IEnumerable<string> filePaths, ProgressCallback progress = null)
        {
            var mstFilePath = OpenFileServiceHelpers.GetFilePathsForExtension(filePaths, ".mst").FirstOrDefault();
            var msiFilePath = OpenFileServiceHelpers.SelectMsiPathForTransform(mstFilePath);
            // A cancelled pick starts no process.
            if (!string.IsNullOrEmpty(msiFilePath))
            {
                OpenFileServiceHelpers.StartNewProcess(new[] { msiFilePath, mstFilePath });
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
            return OpenFileAction.Open;
        }
    }
}
