/*
 * Announces a changed table. It keeps the table in its own property and passes an empty string to
 * the base as the source.
 */
using System;
using SelraTix.Commons.Events;

namespace SelraTix.Database.Events
{
    public class TableModifiedEvent : ApplicationEvent
    {
        #region Construction

        internal TableModifiedEvent(MsiDataTable table)
            : base(String.Empty)
        {
            Table = table;
        }

        #endregion

        #region Properties

        public MsiDataTable Table { get; private set; }

        #endregion
    }
}
