/*
 * Contract for file-open handlers: Open processes paths, while the other methods report handled
 * extensions, required database state and action.
 */
using SelraTix.Commons;
using System.Collections.Generic;

namespace SelraTix.Services
{
    public interface IOpenFilesService
    {
        void Open(IEnumerable<string> filePaths, ProgressCallback progress = null);
        IReadOnlyCollection<string> SupportedExtension();
        OpenFileDBState SupportedDBState();
        OpenFileAction SupportedAction();
    }
}
