/*
 * Event type with no members that passes string.Empty to ApplicationEvent.
 */
using SelraTix.Commons.Events;

namespace BriroVex.Events
{
    public class LicenseActivatedEvent : ApplicationEvent
    {
        public LicenseActivatedEvent() : base(string.Empty)
        {
        }
    }
}
