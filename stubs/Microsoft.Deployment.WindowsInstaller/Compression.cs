// Stands in for WiX DTF's Microsoft.Deployment.Compression, which is not served on NuGet.
// The code only names the namespace (a using), so it holds nothing but this marker.
namespace Microsoft.Deployment.Compression
{
    internal static class NamespaceMarker
    {
    }
}
