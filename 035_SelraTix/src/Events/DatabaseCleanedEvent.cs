/*
 * Payload-free application event whose internal constructor limits creation to this assembly.
 */
using SelraTix.Commons.Events;

namespace SelraTix.Events
{
    public class DatabaseCleanedEvent : ApplicationEvent
    {
        internal DatabaseCleanedEvent() : base(string.Empty)
        { }
    }
}
