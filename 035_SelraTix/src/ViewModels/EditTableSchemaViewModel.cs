using System.Collections.Generic;
using System.Linq;

using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    /// <summary>
    /// Edits the columns of an existing table (the edit-schema window) on a copy of it (031 changes
    /// no schema of a table in the database); when confirmed the copy replaces the table and the
    /// table editor shows the table again.
    /// </summary>
    public class EditTableSchemaViewModel : AbstractEditTableSchemaViewModel
    {
        private readonly string _originalTableName;

        public EditTableSchemaViewModel(MsiDataTable table)
        {
            _originalTableName = table.TableName;
            WindowTitle = "Edit Schema of " + table.TableName;
            MainModel = new EditSchemaModel(table.Copy(), true);
            foreach (var column in MainModel.UnderlyingTable.Columns)
            {
                MainModel.Columns.Add(new EditSchemaColumnModel(MainModel, column));
            }

            SelectedColumn = Columns.FirstOrDefault();

            ConfirmCommand = new CommandDelegate(ConfirmAction);
            CancelCommand = new CommandDelegate(CloseWindow);
        }

        public override List<string> AvailableTypes => new List<string>(EditSchemaColumnModel.TypeLookup.Keys);

        private void ConfirmAction()
        {
            ValidateFull();

            if (!HasErrors && !MainModel.HasErrors && Columns.Where(x => x.HasErrors).IsEmpty())
            {
                CommitChanges();
                var database = MsiDatabaseManager.GetDatabase();
                var table = database.FindTable(_originalTableName);
                database.DeleteTable(table);
                DependencyManager.Find<ApplicationEventManager>().PublishEvent(new Events.TableDroppedEvent(table));
                database.AddTable(MainModel.UnderlyingTable);
                DependencyManager.Find<TableEditorViewModel>()?.OnTableSchemaChanged(_originalTableName, MainModel.UnderlyingTable);
                CloseWindow();
            }
        }
    }
}
