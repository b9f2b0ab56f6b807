/*
 * Writes the package through the context's package writer: a manifest file named in the request is
 * used when it exists, otherwise the manifest built in the context.
 */
using System.IO;
using SelraTix.Commons;

namespace SelraTix.Msix.Builder
{
    internal class BuildPackageOperation : IMsixBuildOperation
    {
        public void Execute(MsixBuildContext context)
        {
            context.ProgressCallback.SetMessage("Building package...");
            if (context.Request.Manifest.IsNotEmpty() && File.Exists(context.Request.Manifest))
            {
                context.PackageWriter.Write(context.Request.Manifest);
                return;
            }
            context.PackageWriter.Write(context.Manifest);
        }
    }
}
