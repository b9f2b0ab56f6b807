/*
 * Application event carrying a batch of cell edits; the list-taking constructor copies the given
 * cells into its own list, and the default one starts empty.
 */
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons.Events;

namespace SelraTix.Events
{
    public class BulkCellUpdateEvent : ApplicationEvent
    {
        public BulkCellUpdateEvent() : base(string.Empty)
        {
            ModifiedCells = new List<CellModifiedInfo>();
        }
        public BulkCellUpdateEvent(IEnumerable<CellModifiedInfo> cells) : base(string.Empty)
        {
            ModifiedCells = cells.ToList();
        }

        public List<CellModifiedInfo> ModifiedCells { get; }
    }
}
