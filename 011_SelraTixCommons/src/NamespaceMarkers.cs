// Other parts import these namespaces (using directives only) but use no type from them. A
// namespace exists for a referencing assembly only when it holds a type, so each holds an
// internal marker.

namespace SelraTix.Commons.Utils
{
    internal static class NamespaceMarker
    {
    }
}

namespace SelraTix.Commons.Utilities
{
    internal static class NamespaceMarker
    {
    }
}

namespace SelraTix.Commons.Defaults
{
    internal static class NamespaceMarker
    {
    }
}

namespace SelraTix.Commons.Settings
{
    internal static class NamespaceMarker
    {
    }
}

namespace SelraTix.Commons.Security
{
    internal static class NamespaceMarker
    {
    }
}

namespace SelraTix.Commons.Interfaces
{
    internal static class NamespaceMarker
    {
    }
}
