/*
 * Immutable message asking for the window's progress indicator to be shown or hidden.
 */
namespace MasterWrapper.UI;

internal class RequestWindowProgressMessage
{
    public RequestWindowProgressMessage(bool show)
    {
        Show = show;
    }

    public bool Show { get; }
}
