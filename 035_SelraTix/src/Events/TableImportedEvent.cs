/*
 * Application event that keeps the imported table in its own property and passes an empty string
 * as its source.
 */
using SelraTix.Commons.Events;
using SelraTix.Database;

namespace SelraTix.Events
{
    public class TableImportedEvent : ApplicationEvent
    {
        internal TableImportedEvent(MsiDataTable table) : base(string.Empty) 
        {
            Table = table;
        }

        public MsiDataTable Table { get; private set; }
    }
}
