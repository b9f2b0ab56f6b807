/*
 * Supplies pluggable strategies for references between MSI table rows. Two matchers find rows in a
 * referenced table for a selected row's column value: the condition matcher by substring
 * containment, the default matcher by exact equality through the table's query builder. A
 * predicate accepts CustomAction rows by their Type bits, and the two cascade actions deliberately
 * do nothing when rows are deleted or updated.
 */
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;

namespace SelraTix.Database.Config
{
    internal class ConditionReferenceMatcher : IReferenceMatcher
    {
        #region Methods

        public ICollection<MsiDataRow> Match(MsiDataRow selectedRow, string selectedColumn, MsiDataTable referencedTable,
            string referencedColumn)
        {
            // When the referenced column is a condition, a referenced row matches if its condition
            // text contains the selected value. For example, the selected value INSTALLDIR matches
            // a condition "NOT INSTALLDIR".
            if (referencedColumn == "Condition")
            {
                return referencedTable.Rows.Where(referencedRow =>
                    referencedRow[referencedColumn].ValueAsString().Contains(selectedRow[selectedColumn].ValueAsString()))
                    .ToList();
            }

            // This is the reverse case: the selected row's condition text must contain the
            // referenced value. When neither column is named Condition, the result is an empty
            // list.
            if (selectedColumn == "Condition")
            {
                return referencedTable.Rows.Where(referencedRow =>
                    selectedRow[selectedColumn].ValueAsString().Contains(referencedRow[referencedColumn].ValueAsString()))
                    .ToList();
            }

            return new List<MsiDataRow>();
        }

        #endregion
    }

    public class CustomActionSourcePredicate : IReferencePredicate
    {
        #region IReferencePredicate Members

        /// <summary>
        /// True only when all bits of SetProperty (51) are set in Type. Other set bits do not matter.
        /// </summary>
        public bool Test(MsiDataRow parent, MsiDataRow child)
        {
            return child.Table.TableName.Equals("CustomAction") 
                   && child.Table.HasColumn("Type")
                   && (child["Type"].Value.ToInt() & CustomActionTypes.SetProperty) == CustomActionTypes.SetProperty;
        }

        #endregion
    }

    internal class DefaultReferenceMatcher : IReferenceMatcher
    {
        #region Methods

        public ICollection<MsiDataRow> Match(MsiDataRow selectedRow, string selectedColumn, MsiDataTable referencedTable,
            string referencedColumn)
        {
            // Exact value equality on the referenced column; the result can hold several rows when
            // the column is not unique.
            return referencedTable.FindRows()
                .Where(referencedColumn, selectedRow[selectedColumn].Value).GetResultList();
        }

        #endregion
    }

    public class IgnoreCascadeDeleteAction : IReferenceCascadeDeleteAction
    {
        public void Delete(MsiDataRow deletedRow, MsiDataRow referencedRow)
        {
        }
    }

    public class IgnoreCascadeUpdateAction : IReferenceCascadeUpdateAction
    {
        public void Update(MsiDataObject source, MsiDataObject target)
        {
        }
    }
}
