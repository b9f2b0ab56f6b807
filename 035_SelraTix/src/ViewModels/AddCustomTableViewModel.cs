/*
 * Uses the schema editor to create a new custom table. It starts from a fresh table made by the
 * open database, with one column that is the only key. Confirming validates everything, commits
 * the edits, copies the table into the database, selects the copy in the table editor and closes
 * the window.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Presentation;
using System.Collections.Generic;
using System.Linq;


namespace SelraTix.ViewModels {

    public class AddCustomTableViewModel : AbstractEditTableSchemaViewModel {

        public AddCustomTableViewModel() {
            WindowTitle = "Add Custom Table";
            MainModel = new EditSchemaModel(MsiDatabaseManager.GetDatabase().CreateCustomTable(), false);
            // MainModel must be set before AddNewColumn, which reads it to create and name the
            // column.
            AddNewColumn();

            var firstColumn = Columns.First();
            firstColumn.IsPrimaryKey = true;
            SelectedColumn = firstColumn;

            ConfirmCommand = new CommandDelegate(ConfirmAction);
            CancelCommand = new CommandDelegate(CloseWindow);
        }

        /// <summary>
        /// Every key of TypeLookup is offered, whatever column is selected.
        /// </summary>
        public override List<string> AvailableTypes {
            get {
                return new List<string>(EditSchemaColumnModel.TypeLookup.Keys);
            }
        }

        private void ConfirmAction() {
            ValidateFull();

            if (!HasErrors && !MainModel.HasErrors) {
                // ValidateFull does not check columns while any other errors exist, so the columns
                // are checked again here. The window stays open if anything has errors.
                if (Columns.Where(x => x.HasErrors).IsEmpty()) {
                    CommitChanges();
                    var newTable = MainModel.UnderlyingTable.Copy();
                    MsiDatabaseManager.GetDatabase().AddTable(newTable);
                    DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(newTable.TableName);
                    CloseWindow();
                }
            }
        }
    }
}
