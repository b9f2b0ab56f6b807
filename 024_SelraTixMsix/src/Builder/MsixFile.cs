/*
 * Pairs a file's path in the package with its path on disk; the build context keys its file maps
 * on the path in the package.
 */
namespace SelraTix.Msix.Builder
{
    public class MsixFile
    {
        public MsixFile(string pathInPackage, string pathOnDisk)
        {
            PathInPackage = pathInPackage;
            PathOnDisk = pathOnDisk;
        }
        
        public string PathInPackage { get; set; }
        
        public string PathOnDisk { get; set; }
    }
}
