/*
 * Event for an imported table, kept in its own property, while the event source is just an empty
 * string.
 */
using SelraTix.Commons.Events;

namespace SelraTix.Database.Events
{
    public class TableImportedEvent : ApplicationEvent
    {
        internal TableImportedEvent(MsiDataTable table)
            : base(string.Empty)
        {
            Table = table;
        }

        public MsiDataTable Table { get; private set; }
    }
}
