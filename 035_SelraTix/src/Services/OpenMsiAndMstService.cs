/*
 * Opens an .msi together with an .mst from the same request by passing both paths to
 * OpenMsiAndApplyMst from BaseOpenMstService, which also supplies the database state and action
 * this service reports.
 */
using SelraTix.Commons;

namespace SelraTix.Services
{
    public class OpenMsiAndMstService : BaseOpenMstService
    {
        private static readonly IReadOnlyCollection<string> SupportedFileExtensions = new List<string> { ".msi", ".mst" }.AsReadOnly();

        public override void Open(IEnumerable<string> filePaths, ProgressCallback progress = null)
        {
            var msiFilePath = OpenFileServiceHelpers.GetFilePathsForExtension(filePaths, ".msi").FirstOrDefault();
            var mstFilePath = OpenFileServiceHelpers.GetFilePathsForExtension(filePaths, ".mst").FirstOrDefault();
            OpenMsiAndApplyMst(msiFilePath, mstFilePath, progress);
        }

        public override IReadOnlyCollection<string> SupportedExtension()
        {
            return SupportedFileExtensions;
        }
    }
}
