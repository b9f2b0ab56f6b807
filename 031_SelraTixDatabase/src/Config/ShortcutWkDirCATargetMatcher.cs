using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Database.Config
{
    /// <summary>
    /// Matches shortcuts to custom action rows whose Target text contains "path=[" + Directory_ +
    /// "]" + name, built from the shortcut row.
    /// </summary>
    internal class ShortcutWkDirCATargetMatcher : IReferenceMatcher
    {
        public virtual ICollection<MsiDataRow> Match(MsiDataRow selectedRow, string selectedColumn,
                                                     MsiDataTable referencedTable, string referencedColumn)
        {
            var matchingRows = new List<MsiDataRow>();
            if (referencedTable.TableName.Equals("CustomAction"))
            {
                // We are looking at the Shortcut birthing custom actions in the CustomAction table
                var shortcutName =
                    MsiDatabaseUtils.GetTargetName(selectedRow["Name"].ValueAsString(), forCreateShortcut: false);
                var directoryKey = selectedRow["Directory_"].ValueAsString();

                // Contains is an ordinal substring test, and the .lnk suffix is part of the
                // pattern.
                var csNameMatchShortcutRows = referencedTable.Rows.Where(row => row[referencedColumn].ValueAsString().Contains("path=[" + directoryKey + "]" + shortcutName + ".lnk"));
                matchingRows.AddRange(csNameMatchShortcutRows);
            }
            else if (referencedTable.TableName.Equals("Shortcut"))
            {
                // We are looking at the ShortCut referencing the CustomAction that birthed the requested shortcut in the Shortcut table
                var shortcutForCA = referencedTable.Rows.Where(shortcutRow =>
                {
                    // Here the pattern comes from each Shortcut row and the text from the selected
                    // row's Target; selectedColumn and referencedColumn are not used.
                    var shortcutPath = selectedRow["Target"].ValueAsString();
                    var shortcutName = MsiDatabaseUtils.GetTargetName(shortcutRow["Name"].ValueAsString(), forCreateShortcut: false);
                    var directoryKey = shortcutRow["Directory_"].ValueAsString();
                    return shortcutPath.Contains("path=[" + directoryKey + "]" + shortcutName + ".lnk");
                }).ToList();
                matchingRows.AddRange(shortcutForCA);

            }

            // Tables other than CustomAction and Shortcut get an empty list.
            return matchingRows;
        }
    }
}
