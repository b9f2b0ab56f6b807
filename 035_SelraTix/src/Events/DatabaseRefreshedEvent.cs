/*
 * Payload-free application event whose internal constructor restricts creation to this assembly.
 */
using SelraTix.Commons.Events;

namespace SelraTix.Events
{
    public class DatabaseRefreshedEvent : ApplicationEvent
    {
        internal DatabaseRefreshedEvent() : base(string.Empty)
        { }
    }
}
