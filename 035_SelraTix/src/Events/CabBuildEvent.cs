/*
 * Payload-free application event built with an empty string as its source.
 */
using SelraTix.Commons.Events;

namespace SelraTix.Events
{
    public class CabBuildEvent : ApplicationEvent
    {
        public CabBuildEvent() : base(string.Empty)
        { }
    }
}
