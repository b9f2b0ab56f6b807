/*
 * Holds ICE validation results for a results grid and indexes them so other views can ask for the
 * errors of a whole table or of a single cell. Assigning ICEValidationResults rebuilds the index,
 * and the two GetErrors overloads read from it. NavigateOnDoubleClick moves the table editor to
 * the table, row and column of the selected result. ClearView runs when the database closes and
 * drops the selection, the index and the collection.
 */
using System.Collections.Generic;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Database.Validation;
using SelraTix.Events;
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    public class ICEValidationTableViewModel : NotifyPropertyChangedSupport
    {
        /// <summary>
        /// Each result is stored twice: once under its table name and once under the combined
        /// table, key and column string from CreateKey. This lets one lookup serve table-level
        /// queries and the other serve cell-level queries.
        /// </summary>
        readonly MultiMap<string, ICEValidationResult> indexedResults = new MultiMap<string, ICEValidationResult>();
        ICollection<ICEValidationResult> iceValidationResults;
        ICEValidationResult selectedICEValidationResult;

        public ICEValidationResult SelectedICEValidationResult
        {
            get { return selectedICEValidationResult; }
            set { this.SetProperty(ref selectedICEValidationResult, value); }
        }

        public ICollection<ICEValidationResult> ICEValidationResults
        {
            get { return iceValidationResults; }
            set
            {
                // The index is emptied before refilling, so results from an earlier run never mix
                // with the new ones.
                indexedResults.Clear();
                if (value.IsNotEmpty())
                {
                    value.ForEach(x =>
                    {
                        indexedResults.Put(x.Table, x);
                        // Both keys must be built exactly as GetErrors builds them, or lookups
                        // miss; CreateKey is the single place that forms the combined key.
                        indexedResults.Put(CreateKey(x.Table, x.PrimaryKey, x.Column), x);
                    });


                }
                this.SetProperty(ref iceValidationResults, value);
            }
        }

        public void NavigateOnDoubleClick()
        {

            // Navigation goes only as deep as the result's data allows: first the table, then the
            // row if a key is present, then the cell if a column is named.
            if (selectedICEValidationResult != null && selectedICEValidationResult.Table.IsNotEmpty())
            {
                // The table is looked up in the open database, so a result naming a table that is
                // not there does nothing.
                MsiDataTable table = MsiDatabaseManager.GetDatabase().FindTable(selectedICEValidationResult.Table);
                if(table != null)
                {
                    DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(table.TableName);
                    if (selectedICEValidationResult.PrimaryKey.SafeToString().IsNotEmpty())
                    {
                        DependencyManager.Find<TableEditorViewModel>().SetSelectedRow(selectedICEValidationResult.PrimaryKey);

                        if (selectedICEValidationResult.Column.IsNotEmpty())
                        {
                            // Only focuses the cell when the table really has the named column.
                            if (table.HasColumn(selectedICEValidationResult.Column))
                            {
                                DependencyManager.Find<TableEditorViewModel>().FocusSelectedCell(selectedICEValidationResult.Column);
                            }
                        }
                    }
                }
            }

        }

        [EventListener(Event=typeof(DatabaseClosedEvent))]
        public void ClearView()
        {
            SelectedICEValidationResult = null;
            indexedResults.Clear();
            // Empties the existing collection in place before dropping the reference, so any other
            // holder of that same collection sees it empty too.
            ICEValidationResults?.Clear();
            ICEValidationResults = null;
        }

        /// <summary>
        /// A null table name gets a new empty list instead of an index lookup.
        /// </summary>
        public ICollection<ICEValidationResult> GetErrors(string tableName)
        {
            if (tableName != null)
            {
                return indexedResults[tableName];
            }
            else
            {
                return new List<ICEValidationResult>();
            }
        }
        public ICollection<ICEValidationResult> GetErrors(string tableName, MsiDataRowPrimaryKey primaryKey, string columnName)
        {
            return indexedResults[CreateKey(tableName, primaryKey, columnName)];
        }

        /// <summary>
        /// Joins the three string forms with no separator; missing parts become whatever
        /// SafeToString returns for null.
        /// </summary>
        private string CreateKey(string tableName = null, MsiDataRowPrimaryKey primaryKey = null, string columnName = null)
        {
            return tableName.SafeToString() + primaryKey.SafeToString() + columnName.SafeToString();
        }
    }
}
