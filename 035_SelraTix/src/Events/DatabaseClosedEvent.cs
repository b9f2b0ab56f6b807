/*
 * Payload-free application event with a public constructor and an empty-string source.
 */
using SelraTix.Commons.Events;

namespace SelraTix.Events
{
    public class DatabaseClosedEvent : ApplicationEvent
    {
        public DatabaseClosedEvent() : base(string.Empty)
        { }
    }
}
