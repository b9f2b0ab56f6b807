/*
 * Announces an added table by passing it to the base as the event source. Table reads it back,
 * yielding null for any other source type.
 */
#region

using SelraTix.Commons.Events;

#endregion

namespace SelraTix.Database.Events
{
    public class TableAddedEvent : ApplicationEvent
    {
        #region Construction

        public TableAddedEvent(MsiDataTable table)
            : base(table)
        {
        }

        #endregion

        #region Properties

        public MsiDataTable Table
        {
            get { return Source as MsiDataTable; }
        }

        #endregion
    }
}
