/*
 * Opens a single .mst by finding its .msi, either in the same folder or through a file dialog, and
 * passing both paths to OpenMsiAndApplyMst from BaseOpenMstService.
 */
using SelraTix.Commons;

namespace SelraTix.Services
{
    public class OpenMstService : BaseOpenMstService
    {
        private static readonly IReadOnlyCollection<string> SupportedFileExtensions = new List<string> { ".mst" }.AsReadOnly();

        public override void Open(IEnumerable<string> filePaths, ProgressCallback progress = null)
        {
            var mstFilePath = OpenFileServiceHelpers.GetFilePathsForExtension(filePaths, ".mst").FirstOrDefault();
            var msiFilePath = OpenFileServiceHelpers.SelectMsiPathForTransform(mstFilePath);
            // If no .msi is found or the dialog is cancelled, nothing is opened.
            if (!string.IsNullOrEmpty(msiFilePath))
            {
                OpenMsiAndApplyMst(msiFilePath, mstFilePath, progress);
            }
        }

        public override IReadOnlyCollection<string> SupportedExtension()
        {
            return SupportedFileExtensions;
        }
    }
}
