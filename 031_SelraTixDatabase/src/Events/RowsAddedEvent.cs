/*
 * Announces added rows. It copies the given sequence into a list at construction, so a lazy query
 * runs only once.
 */
#region

using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons.Events;

#endregion

namespace SelraTix.Database.Events
{
    public class RowsAddedEvent : ApplicationEvent
    {
        #region Properties

        public IEnumerable<MsiDataRow> AddedRows { get; private set; }

        #endregion

        public RowsAddedEvent(IEnumerable<MsiDataRow> addedRows)
            : base(string.Empty)
        {
            AddedRows = addedRows.ToList();
        }
    }
}
