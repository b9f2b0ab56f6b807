/*
 * Writes the manifest into the package: the request's manifest file when its path is set and the
 * file exists, otherwise the manifest built up in the context.
 */
using System.IO;
using SelraTix.Commons;

namespace SelraTix.Msix.Builder
{
    internal class BuildPackageOperation: IMsixBuildOperation
    {
        public void Execute(MsixBuildContext context)
        {
            if(context.Request.Manifest.IsNotEmpty() && File.Exists(context.Request.Manifest))
            {
                context.PackageWriter.Write(context.Request.Manifest);
                return;
            }
            context.PackageWriter.Write(context.Manifest);
        }
    }
}
