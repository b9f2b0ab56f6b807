// Stand-in for MahApps.Metro.IconPacks' converter namespace (the package is not served here).
// The suite imports MahApps.Metro.IconPacks.Converter but uses none of its converters; this marker
// only makes the namespace exist.
namespace MahApps.Metro.IconPacks.Converter
{
    internal static class NamespaceMarker
    {
    }
}
