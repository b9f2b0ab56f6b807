using System.Collections.Generic;
using System.Linq;

using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    /// <summary>
    /// Edits the columns of an existing table (the edit-schema window); the changes are written to
    /// the table when confirmed and the table editor shows the table again.
    /// </summary>
    public class EditTableSchemaViewModel : AbstractEditTableSchemaViewModel
    {
        private readonly string _originalTableName;

        public EditTableSchemaViewModel(MsiDataTable table)
        {
            _originalTableName = table.TableName;
            WindowTitle = "Edit Schema of " + table.TableName;
            MainModel = new EditSchemaModel(table, true);
            foreach (var column in table.Columns)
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
                DependencyManager.Find<TableEditorViewModel>()?.OnTableSchemaChanged(_originalTableName, MainModel.UnderlyingTable);
                CloseWindow();
            }
        }
    }
}
