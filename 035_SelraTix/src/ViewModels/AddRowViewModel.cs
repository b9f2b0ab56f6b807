using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    /// <summary>
    /// The add-row window: one entry per column of a new row of the table. The row is added to the
    /// table only when confirmed, so the database reports it (and the table editor shows it) once.
    /// </summary>
    public class AddRowViewModel : WindowViewModel
    {
        private readonly MsiDataTable _table;
        private readonly MsiDataRow _newRow;

        public AddRowViewModel(MsiDataTable table)
        {
            _table = table;
            _newRow = table.CreateRow();
            WindowTitle = "Add Row to " + table.TableName;
            Models = new ObservableList<AddRowModel>(table.Columns.Select(column => new AddRowModel(_newRow[column.ColumnName])));

            ConfirmCommand = new CommandDelegate(Confirm);
            CancelCommand = new CommandDelegate(CloseWindow);
        }

        public ObservableList<AddRowModel> Models { get; }

        public ICommand ConfirmCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// The row added on confirmation; null while the window is open or when it was cancelled.
        /// </summary>
        public MsiDataRow AddedRow { get; private set; }

        private async void Confirm()
        {
            var missing = Models.Where(x => x.IsRequiredAndEmpty).Select(x => x.Name).ToList();
            if (missing.IsNotEmpty())
            {
                await WindowManager.ShowMessageAsync("Add Row", "A value is required for: " + string.Join(", ", missing));
                return;
            }

            try
            {
                _table.AddRow(_newRow);
                AddedRow = _newRow;
                CloseWindow();
            }
            catch (Exception e)
            {
                await WindowManager.ShowMessageAsync("Add Row", e.Message);
            }
        }
    }
}
