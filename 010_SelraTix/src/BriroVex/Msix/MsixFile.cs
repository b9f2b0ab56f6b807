/*
 * Pairs the path a file gets inside the MSIX package with the source file's path on disk.
 */
namespace BriroVex.Msix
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
