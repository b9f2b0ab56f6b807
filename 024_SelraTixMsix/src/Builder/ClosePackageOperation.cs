/*
 * Disposes the context's package writer; MsixBuilder calls it after a normal build and after a
 * failed one.
 */
namespace SelraTix.Msix.Builder
{
    internal class ClosePackageOperation: IMsixBuildOperation
    {
        public void Execute(MsixBuildContext context)
        {
            context.PackageWriter.Dispose();
        }
    }
}
