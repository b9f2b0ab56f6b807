/*
 * Payload-free application event with a public constructor and an empty-string source.
 */
using SelraTix.Commons.Events;

namespace SelraTix.Events
{
    public class TransformCreatedEvent : ApplicationEvent
    {
        public TransformCreatedEvent() : base(string.Empty)
        { }
    }
}
