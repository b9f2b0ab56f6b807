using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Database.Config
{
    /// <summary>
    /// Extends the target matcher by one hop through the Source and Action columns of the
    /// CustomAction table.
    /// </summary>
    internal class ShortcutWkDirCAMatcher : ShortcutWkDirCATargetMatcher
    {
        public override ICollection<MsiDataRow> Match(MsiDataRow selectedRow, string selectedColumn,
                                                      MsiDataTable referencedTable, string referencedColumn)
        {
            if (referencedTable.TableName.Equals("CustomAction"))
            {
                // We are looking at the Shortcut birthing custom actions in the connected CustomAction table
                var matchingCustomActionRows = base.Match(selectedRow, "Name", referencedTable, "Target");
                // First finds rows whose Target names the shortcut, then every row whose Action
                // equals their Source. Distinct drops repeats when several rows share a Source.
                return matchingCustomActionRows
                    .SelectMany(caNameMatchRow =>
                        referencedTable.FindRows().Where("Action", caNameMatchRow["Source"].Value).LinqResultList())
                    .Distinct()
                    .ToList();
            }
            else if (referencedTable.TableName.Equals("Shortcut"))
            {
                // We are looking at the Shortcut birthing custom actions referenced in the Shortcut table
                return selectedRow.Table.FindRows().Where("Source", selectedRow["Action"].Value).LinqResultList()
                    .SelectMany(caSourceRefRow =>
                        base.Match(caSourceRefRow, "Target", referencedTable, "Name"))
                    .ToList();
            }

            return new List<MsiDataRow>();
        }
    }
}
