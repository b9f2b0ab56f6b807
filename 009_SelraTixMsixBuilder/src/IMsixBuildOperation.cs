/*
 * Defines one build step that runs against a shared MsixBuildContext.
 */
namespace SelraTix.Msix.Builder
{
    internal interface IMsixBuildOperation
    {
        void Execute(MsixBuildContext context);
    }
}
