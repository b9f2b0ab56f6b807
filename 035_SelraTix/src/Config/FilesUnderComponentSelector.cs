/*
 * Pairs a Component row with the File rows whose Component_ cell holds the same component key. The
 * untyped Select checks that both arguments are MsiDataRow and forwards to the typed one; any
 * other types give false.
 */
using SelraTix.Commons.Config;
using SelraTix.Database;
using System;

namespace SelraTix.Config
{
    public class FilesUnderComponentSelector : IConfigSelector<MsiDataRow, MsiDataRow>
    {
        bool IConfigSelector.Select(object matcher, object selectable)
        {
            return matcher is MsiDataRow
                   && selectable is MsiDataRow
                   && Select(matcher as MsiDataRow, selectable as MsiDataRow);
        }

        public bool Select(MsiDataRow matcher, MsiDataRow selectable)
        {
            // The static Equals treats two null keys as equal.
            return "Component".Equals(matcher.Table.TableName)
                && matcher.Table.HasColumn("Component")
                && "File".Equals(selectable.Table.TableName)
                && selectable.Table.HasColumn("Component_")
                && Equals(matcher["Component"].ValueAsString(), selectable["Component_"].ValueAsString());
        }
    }
}
