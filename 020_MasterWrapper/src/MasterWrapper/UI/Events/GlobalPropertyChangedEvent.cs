/*
 * Payload-free message that view models send to report a property change.
 */
namespace MasterWrapper.UI.Events;

public class GlobalPropertyChangedEvent
{
    public GlobalPropertyChangedEvent()
    { }
}
