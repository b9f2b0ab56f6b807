// Namespaces that 031 and its callers import (using directives only) but use no type from. A
// namespace exists for a referencing assembly only when it holds a type, so each holds an internal
// marker.

namespace SelraTix.Database.Trackers
{
    internal static class NamespaceMarker
    {
    }
}

namespace SelraTix.Database.Dispatcher
{
    internal static class NamespaceMarker
    {
    }
}

namespace SelraTix.Database.Primitives
{
    internal static class NamespaceMarker
    {
    }
}
