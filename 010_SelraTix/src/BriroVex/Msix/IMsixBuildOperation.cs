/*
 * Contract for one build step that works on a shared MsixBuildContext.
 */
namespace BriroVex.Msix
{
    interface IMsixBuildOperation
    {
        void Execute(MsixBuildContext context);
    }
}
