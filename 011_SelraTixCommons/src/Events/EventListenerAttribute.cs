/*
 * Marks a method as a listener for the event type in Event; listeners with a higher Priority run
 * earlier.
 */
using System;

namespace SelraTix.Commons.Events
{
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public class EventListenerAttribute : Attribute
    {
        public Type Event { get; set; }

        public int Priority { get; set; }
    }
}
