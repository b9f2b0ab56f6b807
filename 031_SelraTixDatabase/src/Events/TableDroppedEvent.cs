/*
 * Event for a dropped table, which travels as the event source and is cast back on read.
 */
using SelraTix.Commons.Events;

namespace SelraTix.Database.Events
{
    public class TableDroppedEvent : ApplicationEvent
    {
        internal TableDroppedEvent(MsiDataTable table) : base(table) {}

        public MsiDataTable Table
        {
            // Yields null rather than throwing if Source is not an MsiDataTable.
            get { return Source as MsiDataTable; }
        }
    }
}
