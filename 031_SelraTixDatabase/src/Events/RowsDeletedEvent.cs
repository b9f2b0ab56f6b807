/*
 * Announces deleted rows. It copies the given sequence into a list at construction, so a lazy
 * query runs only once.
 */
#region

using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons.Events;

#endregion

namespace SelraTix.Database.Events
{
    public class RowsDeletedEvent : ApplicationEvent
    {
        #region Properties

        public IEnumerable<MsiDataRow> DeletedRows { get; private set; }

        #endregion

        public RowsDeletedEvent(IEnumerable<MsiDataRow> deletedRows)
            : base(string.Empty)
        {
            DeletedRows = deletedRows.ToList();
        }
    }
}
