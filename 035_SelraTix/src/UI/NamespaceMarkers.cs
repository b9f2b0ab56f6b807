// Namespaces that files under UI/ import (using directives only) but use no type from. A namespace
// exists only when it holds a type, so each holds an internal marker (named apart from markers
// other folders may add to the same namespaces).

namespace SelraTix.Extensions
{
    internal static class UINamespaceMarker
    {
    }
}

namespace SelraTix.Validations
{
    internal static class UINamespaceMarker
    {
    }
}

namespace SelraTix.ReverseEngineering.MetadataJson
{
    internal static class UINamespaceMarker
    {
    }
}

namespace SelraTix.Services.Permissions
{
    internal static class UINamespaceMarker
    {
    }
}

namespace SelraTix.UI.Security
{
    internal static class UINamespaceMarker
    {
    }
}

namespace SelraTix.UI.UninstallOrChangePrograms
{
    internal static class UINamespaceMarker
    {
    }
}
