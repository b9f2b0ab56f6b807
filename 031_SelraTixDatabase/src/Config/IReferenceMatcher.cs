/*
 * Contract for finding the rows in a referenced table that a selected row's column points to, when
 * plain key equality is not enough.
 */
using System.Collections.Generic;

namespace SelraTix.Database.Config
{
    public interface IReferenceMatcher
    {
        ICollection<MsiDataRow> Match(MsiDataRow selectedRow, string selectedColumn, 
                                      MsiDataTable referencedTable, string referencedColumn);
    }
}
