/*
 * Declares the package and contained-file signing operations that a signature builder exposes to
 * callers.
 */
using SelraTix.Commons;
using SelraTix.Package;

namespace SelraTix.Signature.Builder
{
    public interface IDigitalSignatureBuilder
    {
        void SignPackage(BasePackage package, ProgressCallback progressCallback);
        void SignFiles(BasePackage package, ProgressCallback progressCallback);
    }
}
