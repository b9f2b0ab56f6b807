/*
 * Handles ".msp" files when a database is already open by handing the paths to a new application
 * process, leaving the current database in place; `OpenMspService` covers the Closed state.
 */
using System.Collections.Generic;

using SelraTix.Commons;



namespace SelraTix.Services
{
    public class OpenMspWithProcessService : IOpenFileService
    {
        private static readonly IReadOnlyCollection<string> SupportedFileExtensions = new List<string>() { ".msp" }.AsReadOnly();



        public void Open(IEnumerable<string> filePaths, ProgressCallback? progress = null)
        {
            // The progress callback is not used, and every given path is passed on, not only the
            // .msp ones.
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
