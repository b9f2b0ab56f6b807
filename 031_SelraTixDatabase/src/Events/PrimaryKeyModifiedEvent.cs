/*
 * Carries a primary-key change as a pair of rows, one added and one deleted, plus the modified
 * column name. Only this assembly can construct it, and the base receives an empty source.
 */
#region

using System;
using SelraTix.Commons.Events;

#endregion

namespace SelraTix.Database.Events
{
    public class PrimaryKeyModifiedEvent : ApplicationEvent
    {
        #region Properties

        public MsiDataRow AddedRow { get; private set; }

        public MsiDataRow DeletedRow { get; private set; }

        public string ModifedColumn { get; private set; }

        #endregion

        internal PrimaryKeyModifiedEvent(MsiDataRow addedRow, MsiDataRow deletedRow, String modifiedColumn)
            : base(string.Empty)
        {
            AddedRow = addedRow;
            DeletedRow = deletedRow;
            ModifedColumn = modifiedColumn;
        }
    }
}
