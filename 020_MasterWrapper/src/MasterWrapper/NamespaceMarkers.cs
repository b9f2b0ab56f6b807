// Files of the app import these namespaces (using directives only) but use no type from them: they
// held classes of older versions of the app and of the logging library. A namespace exists for the
// compiler only when it holds a type, so each holds an internal marker.

namespace MasterWrapper.UI.Services
{
    internal static class NamespaceMarker
    {
    }
}

namespace MasterWrapper.UI.StartMenu
{
    internal static class NamespaceMarker
    {
    }
}

namespace MasterWrapper.UI.Templates.Items
{
    internal static class NamespaceMarker
    {
    }
}

namespace MasterWrapper.UI.Templates.HslItems
{
    internal static class NamespaceMarker
    {
    }
}

namespace MasterWrapper.UI.Navigation.ProjectActionProcessors
{
    internal static class NamespaceMarker
    {
    }
}

namespace MasterWrapper.Blueprints.TypeConverters
{
    internal static class NamespaceMarker
    {
    }
}

namespace SelraTix.Logging.Core.Data
{
    internal static class NamespaceMarker
    {
    }
}

namespace CommunityToolkit.WinUI.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace MasterWrapper.UI.Dialogs
{
    internal static class NamespaceMarker
    {
    }
}
