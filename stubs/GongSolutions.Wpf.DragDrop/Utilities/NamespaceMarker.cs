// Stand-in for gong-wpf-dragdrop's Utilities namespace (the package is not served here). The suite
// imports GongSolutions.Wpf.DragDrop.Utilities but uses none of its helpers; this marker only makes
// the namespace exist.
namespace GongSolutions.Wpf.DragDrop.Utilities
{
    internal static class NamespaceMarker
    {
    }
}
