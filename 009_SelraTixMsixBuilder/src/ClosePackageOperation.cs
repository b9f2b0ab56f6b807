/*
 * Sets a progress message that depends on whether the context is in error, then disposes the
 * package writer to end the package.
 */
namespace SelraTix.Msix.Builder
{
    internal class ClosePackageOperation : IMsixBuildOperation
    {
        public void Execute(MsixBuildContext context)
        {
            if (context.IsError)
            {
                context.ProgressCallback.SetMessage("Closing package due to error...");
            }
            else
            {
                context.ProgressCallback.SetMessage("Finalizing package...");
            }
            context.PackageWriter.Dispose();
        }
    }
}
