// Namespaces that files outside UI/ import (using directives only) but use no type from. A
// namespace exists only when it holds a type, so each holds an internal marker (named apart from
// the markers of UI/NamespaceMarkers.cs).

namespace SelraTix.TableReferences.Model
{
    internal static class NamespaceMarker
    {
    }
}

namespace SelraTix.Exceptions
{
    internal static class NamespaceMarker
    {
    }
}

namespace SelraTix.Progress
{
    internal static class NamespaceMarker
    {
    }
}

namespace MSI
{
    internal static class NamespaceMarker
    {
    }
}
