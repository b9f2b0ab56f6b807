/*
 * Application event raised with an empty argument to signal that the database was closed.
 */
using SelraTix.Commons.Events;

namespace SelraTix.Database.Events
{
    public class DatabaseClosedEvent : ApplicationEvent
    {
        public DatabaseClosedEvent() : base(string.Empty)
        {
        }
    }
}
