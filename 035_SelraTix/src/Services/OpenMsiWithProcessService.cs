/*
 * When a database is already open, a requested .msi is opened in a new application process. The
 * paths are forwarded unchanged, and the progress callback is not used.
 */
using SelraTix.Commons;

namespace SelraTix.Services
{
    public class OpenMsiWithProcessService : IOpenFileService
    {
        private static readonly IReadOnlyCollection<string> SupportedFileExtensions = new List<string> { ".msi" }.AsReadOnly();

        public void Open(IEnumerable<string> filePaths, ProgressCallback progress = null)
        {
            OpenFileServiceHelpers.StartNewProcess(filePaths);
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
