/*
 * Runs the file import operation on a builder context made from the package and settings. It
 * commits the context's changes, then returns the operation's result.
 */
using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
    public class FileImportService : IFileImportService
    {
        private readonly IMsiBuildOperation<FileImportResult> _importFilesOperation = new ImportFilesOperation();

        public FileImportResult ImportFiles(MsiPackage package, MsiBuildSettings msiBuildSettings)
        {
            var context = new BuilderContext(package, msiBuildSettings);
            var result = _importFilesOperation.Build(context);
            context.CommitChanges();
            return result;
        }
    }
}
