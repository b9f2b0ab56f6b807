/*
 * Application event whose source is the dropped table; Table casts Source back with as, giving
 * null for any other source.
 */
using SelraTix.Commons.Events;
using SelraTix.Database;

namespace SelraTix.Events
{
    public class TableDroppedEvent : ApplicationEvent
    {
        internal TableDroppedEvent(MsiDataTable table) : base(table)
        { }

        public MsiDataTable Table => Source as MsiDataTable;
    }
}
