/*
 * One package-build step, run against the shared MsixBuildContext.
 */
namespace SelraTix.Msix.Builder
{
    internal interface IMsixBuildOperation
    {
        void Execute(MsixBuildContext context);
    }
}
