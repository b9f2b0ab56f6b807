/*
 * Code-behind for a table editor view with a table selection grid and TableEditorDataGrid, which
 * shows the selected table's rows. The constructor hands the view model callbacks for focus and
 * autofit, and attaches mouse and key handlers that start cell editing through TryStartEdit.
 * Autofit and focus run as one-shot LayoutUpdated handlers that normally remove themselves when
 * they run. Loading, becoming visible, or maximizing and restoring the window attach them again.
 * Columns are generated per property with two-way bindings to each cell's Value, and width changes
 * are written back to the view model column. Sorting requests go to the view model instead of the
 * grid's own sort.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using SelraTix.Commons;
using SelraTix.Converters;
using SelraTix.Database;
using SelraTix.Logging;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.ViewModels;

namespace SelraTix.Views
{
	/// <summary>
	/// Interaction logic for TableEditorView.xaml
	/// </summary>
	public partial class TableEditorView : UserControl
	{
		/// <summary>
		/// Turns the view model column's SortDirection into the value assigned to
		/// DataGridColumn.SortDirection when columns are generated.
		/// </summary>
		private static readonly IDictionary<SortDirection, System.ComponentModel.ListSortDirection?> SortDirectionMapping = new SafeKeyAccessDictionary<SortDirection, System.ComponentModel.ListSortDirection?>
		{
		  {  SortDirection.Ascending,  System.ComponentModel.ListSortDirection.Ascending },
		  {  SortDirection.Descending,  System.ComponentModel.ListSortDirection.Descending },
		};

		/// <summary>
		/// Names of _Streams rows that TryStartEdit refuses to open for editing, compared against
		/// the row's Name cell.
		/// </summary>
		private readonly static HashSet<string> ReadOnlyStreamsTableRows = new HashSet<string>()
		{
			"\x05SummaryInformation",
			"\x05DigitalSignature",
			"\x05MsiDigitalSignatureEx",
		};
		
		/// <summary>
		/// Last seen state of the hosting window; the StateChanged handler compares it with the new
		/// state to detect a switch between Normal and Maximized.
		/// </summary>
		private WindowState _windowState;

		/// <summary>
		/// Set while FocusSelected scrolls a row into view, so AutoFitColumns called meanwhile
		/// returns at once without refitting.
		/// </summary>
		private bool _skipAutoFit;

		public TableEditorView()
		{
			InitializeComponent();

			// The view model comes from the dependency container; if it is null, DataContext is
			// null and none of the callbacks or input handlers below are attached.
			TableEditorViewModel viewModel = DependencyManager.Find<TableEditorViewModel>();
			this.DataContext = viewModel;

			if (viewModel != null)
			{
				// Lets the view model ask the view to focus the selected table, the selected row
				// or a named column's cell, and to refit columns.
				viewModel.FocusSelectedTable = new Action(FocusSelectedTable);
				viewModel.FocusSelectedRow = new Action(FocusSelectedRow);
				viewModel.FocusSelectedCell = new Action<string>(FocusCell);
				viewModel.AutoFitColumns = new Action(() => AutoFitColumns(this, EventArgs.Empty));

				// Whenever ItemsSource is replaced, refit at once if any column has an Auto width,
				// which is what generated columns without a stored width get.
				DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid))
					.AddValueChanged(TableEditorDataGrid, (object o, EventArgs e) =>
					{
						if (TableEditorDataGrid.Columns.Count(col => (col.Width).IsAuto) > 0)
						{
							AutoFitColumns(this, EventArgs.Empty);
						}
					});

				/* Some mouse event handler fine tuning for the table editor's DataGrid. */
				TableEditorDataGrid.PreviewMouseDoubleClick += TableEditorDataGrid_PreviewMouseDoubleClick_EditCell;
				// A right click selects the row under the pointer first; the next handler gives an
				// empty grid keyboard focus so key input still reaches it.
				TableEditorDataGrid.PreviewMouseUp += TableEditorDataGrid_PreviewMouseUp_SelectRowBeforeContextMenuIsOpenend;
				TableEditorDataGrid.PreviewMouseUp += (o, e) => { if (TableEditorDataGrid.Items != null && TableEditorDataGrid.Items.Count == 0) { Keyboard.Focus(TableEditorDataGrid); } };

				// Enter on a focused cell starts editing the same way a left double click does.
				TableEditorDataGrid.PreviewKeyDown += StartEditOnEnterKeyDown;
			}

			// Handlers that need the visual tree, such as finding the ancestor Window, wait for
			// Loaded.
			this.Loaded += (o, e) =>
			{
				// Each Loaded arms one autofit pass and one focus pass on the next layout update.
				TableEditorDataGrid.LayoutUpdated += AutoFitColumns;
				TableEditorDataGrid.LayoutUpdated += FocusSelectedTableAndRows;
				VisualTreeHelpers.FindAncestor<Window>(this).StateChanged += (o2, e2) =>
				{
					if (o2 is Window window)
					{ 
						// Refit only on Normal to Maximized while visible, or on Maximized to
						// Normal, because the width available to the columns changed; Normal to
						// Minimized only updates _windowState.
						if ((this.IsVisible && _windowState == WindowState.Normal && window.WindowState == WindowState.Maximized)  || (_windowState == WindowState.Maximized && window.WindowState == WindowState.Normal))
						{
							TableEditorDataGrid.LayoutUpdated += AutoFitColumns;
						}
						_windowState = window.WindowState;
					}
				};
			};

			/* Hook to the IsVisibleChanged handler to make sure that the view will be autofitted on first selection,
			   shorter: the view won't be autofitted on startup on the first selected table until the user changes
			   the table selection to another table. */
			this.IsVisibleChanged += (o, e) => 
			{
				if (e.NewValue != null)
				{
					var newValue = e.NewValue;
					// Only a change to visible (NewValue true) arms the autofit and focus handlers
					// again; hiding the view leaves them alone.
					if (newValue is bool b && b)
					{ 
						TableEditorDataGrid.LayoutUpdated += AutoFitColumns;
						TableEditorDataGrid.LayoutUpdated += FocusSelectedTableAndRows;
					}
				}
			};
		}

		private void FocusSelectedTableAndRows(object sender, EventArgs args)
		{
			// Unsubscribes first, because focusing causes further layout passes that would
			// otherwise run this again every time.
			TableEditorDataGrid.LayoutUpdated -= FocusSelectedTableAndRows;
			FocusSelectedTable();
			FocusSelectedRow();
		}

		private void StartEditOnEnterKeyDown(object sender, KeyEventArgs args)
		{
			try
			{
				// Read before the key check; for any key other than Return nothing else happens.
				DataGridCellInfo cellInfo = TableEditorDataGrid.CurrentCell;

				if (args.Key == Key.Return)
				{
					// Null when the current cell has no generated content, for example when it is
					// virtualized, and Enter is then left unhandled.
					DataGridCell dataGridCell = this.GetDataGridCell(cellInfo);

					if (dataGridCell != null && dataGridCell.IsFocused)
					{
						// Cells without a header are skipped, since TryStartEdit looks up the view
						// model cell by header text.
						if (dataGridCell.Column?.Header != null)
						{
							// Handled is set only if TryStartEdit invokes the callback; otherwise
							// Enter keeps its default grid behavior.
							this.TryStartEdit(dataGridCell, () => args.Handled = true);
						}
					}
				}
			}
			catch (Exception e)
			{
				// Any failure is logged as a warning so the key event continues normally.
				Logger.Warn("Opening cell editing element failed: ", e);
			}
		}

		private DataGridCell GetDataGridCell(DataGridCellInfo cellInfo)
		{
			// The cell is reached through the Parent of the element that GetCellContent returns.
			var cellContent = cellInfo.Column.GetCellContent(cellInfo.Item);

			if (cellContent != null)
			{
				return (DataGridCell)cellContent.Parent;
			}

			return null;
		}

		#region Auto selection of table, rows and cells (e.g. Select and focus a DataGrid).

		private void FocusSelectedTable() 
		{
			// Moves focus to the first cell of the selected row in the table selection grid.
			this.FocusSelected(TableSelectionDataGrid);
		}

		private void FocusSelectedRow()
		{
			this.FocusSelected(TableEditorDataGrid);
		}

		private void FocusCell(string columnName)
		{
			this.FocusSelected(TableEditorDataGrid, columnName);
		}
		#endregion Auto selection of table, rows and cells

		#region DataGrid custom cell templates and selection+editing logic

		private void TableEditor_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
		{
			// DataContext must be a TableEditorViewModel with a SelectedTable, because each
			// generated property name is looked up as one of that table's columns.
			TableEditorTable viewModelTable = ((TableEditorViewModel)this.DataContext).SelectedTable;


			DataGridMsiDataObjectEditingColumn dataGridColumn = new DataGridMsiDataObjectEditingColumn();
			// Binds the cell text to the property's Value, passed through NullValueConverter.
			BindingBase binding = new Binding(e.PropertyName + ".Value") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = DependencyManager.Find<NullValueConverter>() };
			dataGridColumn.Binding = binding;

			dataGridColumn.Header = e.PropertyName;
			// A second binding gives the custom column the same property's DatabaseObject.
			dataGridColumn.MsiDataObjectPath = new Binding(e.PropertyName + ".DatabaseObject");

			TableEditorColumn actualColumn = viewModelTable.GetColumn(e.PropertyName);
			if (actualColumn.IsPrimaryKey)
			{
				dataGridColumn.HeaderStyle = this.Resources["PrimaryKeyHeaderStyle"] as Style;
			}

			dataGridColumn.IsReadOnly = actualColumn.IsReadOnly;
			dataGridColumn.CanUserSort = true;
			// Stream-typed columns cannot be sorted by the user; all other columns can.
			if (typeof(System.IO.Stream).Equals(actualColumn.DataType))
			{
				dataGridColumn.CanUserSort = false;
			}
			// Restores the header's sort arrow from the view model column, so it shows the current
			// sort after the columns are regenerated.
			dataGridColumn.SortDirection = SortDirectionMapping[actualColumn.SortDirection];

			((Binding)binding).UpdateSourceTrigger = UpdateSourceTrigger.LostFocus; /* Make sure this is bound to LostFocus, before binding the width */

			// A stored width from the view model wins; without one the column starts as Auto,
			// which makes the ItemsSource handler run an autofit.
			if (actualColumn.Width.HasValue)
			{
				dataGridColumn.Width = actualColumn.Width.Value;
			}
			else
			{
				dataGridColumn.Width = DataGridLength.Auto;
			}

			// From here on, every Width change, including those made by AutoFitColumns, stores
			// ActualWidth in the view model column so the next generation restores it.
			DependencyPropertyDescriptor.FromProperty(DataGridColumn.WidthProperty, typeof(DataGridColumn))
					.AddValueChanged(dataGridColumn, (object o2, EventArgs e2) => actualColumn.Width = dataGridColumn.ActualWidth);

			// Replaces the column the grid generated by default with the custom column.
			e.Column = dataGridColumn;
		}

		private void AutoFitColumns(object sender, EventArgs e)
		{
			// While FocusSelected scrolls, this returns before unsubscribing, so the handler stays
			// attached and runs on a later layout pass.
			if (_skipAutoFit)
			{
				return;
			}

			// Removes itself from LayoutUpdated before doing any work, since the width changes
			// below cause further layout passes.
			TableEditorDataGrid.LayoutUpdated -= AutoFitColumns;

			if (((TableEditorViewModel)this.DataContext) == null || ((TableEditorViewModel)this.DataContext).SelectedTable == null)
			{
				return;
			}

			// Resets every column to Auto so the grid measures each one at its content width.
			foreach (DataGridColumn dgColumn in TableEditorDataGrid.Columns)
			{
				dgColumn.Width = DataGridLength.Auto;
			}

			/* To Compute the Actual width the UI must be already rendered */
			TableEditorDataGrid.UpdateLayout();

			double actualWidth = 0;
			// Pins each column to its measured width and adds the widths up; for example, columns
			// measuring 100, 300 and 200 give 600.
			foreach (DataGridColumn dgColumn in TableEditorDataGrid.Columns)
			{
				actualWidth += dgColumn.ActualWidth;
				dgColumn.Width = dgColumn.ActualWidth;
			}

			double maxActualWidth = TableEditorDataGrid.ActualWidth;

			// Wide columns are shrunk only when the columns together are at least as wide as the
			// grid; otherwise they keep their measured widths.
			if (actualWidth >= maxActualWidth)
			{
				// Even share of the grid width minus 15; for example, a grid 615 wide with three
				// columns gives 200 per column.
				double maxWidthPerCol = (maxActualWidth - 15) / TableEditorDataGrid.Columns.Count;

				// Columns wider than the even share get a fixed width and the rest keep their
				// content width; in the example only the 300 column is wider than 200.
				var fixedWidthColumns = TableEditorDataGrid.Columns.Where(x => x.ActualWidth > maxWidthPerCol).ToList();

				var autoWidthColumns = TableEditorDataGrid.Columns.Except(fixedWidthColumns).ToList();

				double extremeWidthDifference = 0;

				foreach (DataGridColumn autoWidthColumn in autoWidthColumns)
				{
					// Adds up the space the narrower columns leave unused: (200 - 100) + (200 -
					// 200) = 100.
					extremeWidthDifference += maxWidthPerCol - autoWidthColumn.ActualWidth;
				}

				// Splits that unused space among the wide columns: 200 + 100 / 1 = 300.
				maxWidthPerCol = maxWidthPerCol + (extremeWidthDifference / fixedWidthColumns.Count);

				// If the last column already fits within the enlarged share, it goes back to Auto
				// instead of getting a fixed width; in the example 200 ≤ 300, so it does.
				DataGridColumn lastColumn = TableEditorDataGrid.Columns.Last();

				/* If the last column is smaller than the rest, leave it as is, otherwise resize it to the new maxWidth */
				if (lastColumn.ActualWidth <= maxWidthPerCol)
				{
					fixedWidthColumns.Remove(lastColumn);

					lastColumn.Width = DataGridLength.Auto;
				}

				foreach (DataGridColumn fixedWidthColumn in fixedWidthColumns)
				{
					// The remaining wide columns get the enlarged share rounded to a whole number,
					// here 300.
					fixedWidthColumn.Width = Math.Round(maxWidthPerCol,0, MidpointRounding.AwayFromZero);
				}
			}
		}

		/// <summary>
		/// Enforce some restrictions to prevent "no sorting" and force to use sorting DESC from the 2nd click.
		/// </summary>
		private void TableEditor_Sorting(object sender, DataGridSortingEventArgs e)
		{
			// Handled stops the grid's own sort; the view model sorts the data and the arrow is
			// set here.
			e.Handled = true;

			// The header text serves as the column name passed to the view model.
			string columnName = e.Column.Header.ToString();


			// Any state other than Ascending, including no sort yet, becomes Ascending, and
			// Ascending becomes Descending, so clicks alternate and never go back to unsorted.
			if (e.Column.SortDirection != System.ComponentModel.ListSortDirection.Ascending)
			{
				e.Column.SortDirection = System.ComponentModel.ListSortDirection.Ascending;

				((TableEditorViewModel)this.DataContext).SortAsc(columnName);
			}
			else
			{
				e.Column.SortDirection = System.ComponentModel.ListSortDirection.Descending;

				((TableEditorViewModel)this.DataContext).SortDesc(columnName);
			}
		}

		private void TableEditorDataGrid_PreviewMouseDoubleClick_EditCell(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			try
			{
				// Hit-tests at the pointer and walks up from the hit visual; FindAncestor starts
				// at the parent, so it returns the first DataGridCell above the hit element.
				HitTestResult hitTestResult = VisualTreeHelper.HitTest(this.TableEditorDataGrid, e.GetPosition(this.TableEditorDataGrid));
				DataGridCell dataGridCell = VisualTreeHelpers.FindAncestor<DataGridCell>(hitTestResult.VisualHit);

				// Right and middle double clicks are ignored.
				if (e.ChangedButton == MouseButton.Left)   // Start editing on left mouse button double click
				{
					if (dataGridCell != null && dataGridCell.Column?.Header != null)
					{
						this.TryStartEdit(dataGridCell, () => e.Handled = true);
					}
				}
			}
			catch (Exception exception)
			{
				Logger.Warn("Opening cell editing element failed: ", exception);
			}
		}

		private void TableEditorDataGrid_PreviewMouseUp_SelectRowBeforeContextMenuIsOpenend(object sender, MouseButtonEventArgs e)
		{
			// Only releases of the right button are handled here.
			if (e.ChangedButton != MouseButton.Right)
			{
				return;
			}

			// Uses the element under the mouse, not the event source, to find the cell and row.
			DependencyObject dependencyObject = Mouse.DirectlyOver as DependencyObject;
			if (dependencyObject == null)
			{
				return;
			}

			var cell = VisualTreeHelpers.FindAncestor<DataGridCell>(dependencyObject);
			var row = VisualTreeHelpers.FindAncestor<DataGridRow>(dependencyObject);

			// An unselected row is added to the selection when Shift or Ctrl is held; otherwise it
			// replaces the selection. The cell is then focused.
			if (cell != null && row != null && !row.IsSelected)
			{
				if ((Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) 
					|| Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
				{
					row.IsSelected = true;
				}
				else
				{
					this.TableEditorDataGrid.SelectedItems.Clear();
					row.IsSelected = true;
				}

				cell.Focus();
			}
			else if (cell != null && row != null && row.IsSelected)
			{
				cell.Focus();
			}
		}
		#endregion DataGrid custom cell templates and selection+editing logic.

		#region Grid selection logic (Tables and rows)
		/// <summary>
		/// Selects and focuses a DataGrid item.
		/// </summary>
		/// <param name="dataGrid">Grid to deal with</param>
		/// <param name="columnName">Column name or <code>NULL</code> when column selection not required</param>
		private void FocusSelected(DataGrid dataGrid, string columnName = null)
		{
			// Nothing happens when the grid has no selected item.
			object row = dataGrid.SelectedItem;
			if (row != null)
			{
				// A null container means the row is not realized, for example because it is
				// scrolled out of a virtualized grid.
				var rowContainer = dataGrid.ItemContainerGenerator.ContainerFromItem(row) as DataGridRow;

				// Only bring into view if not already visible to reduce flickering
				if (rowContainer == null)
				{
					// Scrolling can cause layout passes, and _skipAutoFit keeps AutoFitColumns
					// from refitting during them.
					_skipAutoFit = true;
					dataGrid.ScrollIntoView(row);
					_skipAutoFit = false;
					// Tried again after scrolling; if the container is still null, nothing gets
					// focus.
					rowContainer = dataGrid.ItemContainerGenerator.ContainerFromItem(row) as DataGridRow;
				}

				if (rowContainer != null)
				{
					DataGridCell cell;
					// A column name is matched against the header text of TableEditorDataGrid's
					// columns, which is the grid FocusCell passes.
					if (columnName.IsNotEmpty())
					{
						var targetColumnIndex = TableEditorDataGrid.Columns.IndexOf(TableEditorDataGrid
							.Columns.FirstOrDefault(x => (x.Header.ToString()).Equals(columnName)));
						cell = VisualTreeHelpers.FindCell(TableEditorDataGrid, rowContainer, targetColumnIndex);
					}
					else
					{
						// Without a column name, the row's first cell is focused.
						cell = VisualTreeHelpers.FindCell(dataGrid, rowContainer, 0);
					}

					if (cell != null)
					{
						cell.Focus();
					}
				}
			}
		}
		#endregion Grid selection logic (Tables and rows)

		#region Grid editing and Custom Cell Editing control functionality, mainly triggered by mouse interaction.

		private void TryStartEdit(DataGridCell dataGridCell, Action editingStartedCallback)
		{
			// Looks up the view model cell in the clicked row by the current cell's column header.
			TableEditorCell viewModelTableEditorCell = ((TableEditorRow)dataGridCell.DataContext)[this.TableEditorDataGrid.CurrentCell.Column.Header.ToString()];
			// Editing needs a backing database table, a cell not marked Deleted, a column that is
			// not read-only, and a table that IsEditableTable accepts.
			if (viewModelTableEditorCell != null 
				&& viewModelTableEditorCell.Column.Table.DatabaseTable != null 
				&& viewModelTableEditorCell.SessionState != SessionStateEnum.Deleted  
				&& !viewModelTableEditorCell.Column.IsReadOnly
				&& IsEditableTable(viewModelTableEditorCell.Column.Table.DatabaseTable))
			{
				// _Streams rows whose Name is in ReadOnlyStreamsTableRows are never opened, and
				// the event stays unhandled.
				if (viewModelTableEditorCell.Column.Table.TableName == "_Streams" && ReadOnlyStreamsTableRows.Contains(((TableEditorRow)dataGridCell.DataContext)["Name"]?.Value.SafeToString()))
				{
					return;
				}

				// _Streams values starting with Binary. or Icon. open no editor; instead the view
				// model moves to the matching row of the Binary or Icon table, and the event is
				// marked handled.
				if (viewModelTableEditorCell.Column.Table.TableName == "_Streams" && (viewModelTableEditorCell.Value.SafeToString().StartsWith("Binary.") || viewModelTableEditorCell.Value.SafeToString().StartsWith("Icon.")))
				{
					editingStartedCallback?.Invoke();

					string dataTableName = null;
					string dataRowKey = null;

					if (viewModelTableEditorCell.Value.SafeToString().StartsWith("Binary."))
					{
						dataTableName = "Binary";
						// Strips the prefix: Binary.Logo gives key Logo in table Binary (7
						// characters removed); the Icon. prefix is 5 characters.
						dataRowKey = viewModelTableEditorCell.Value.SafeToString().SafeSubstring(7, viewModelTableEditorCell.Value.SafeToString().Length - 7);
					}
					else if (viewModelTableEditorCell.Value.SafeToString().StartsWith("Icon."))
					{
						dataTableName = "Icon";
						dataRowKey = viewModelTableEditorCell.Value.SafeToString().SafeSubstring(5, viewModelTableEditorCell.Value.SafeToString().Length - 5);
					}

					if (dataTableName.IsNotEmpty() && dataRowKey.IsNotEmpty())
					{
						// Finds the single row whose Name equals the key, then selects that table
						// and that row through the view model.
						MsiDataTable dataTable = MsiDatabaseManager.GetDatabase().FindTable(dataTableName);
						MsiDataRow dataRow = dataTable.FindRows().Where("Name", dataRowKey).GetSingleResult();

						var tableEditorViewModel = this.TableEditorDataGrid.DataContext as TableEditorViewModel;
						tableEditorViewModel.SetSelectedTable(dataTable.TableName);
						tableEditorViewModel.SetSelectedRow(dataRow.PrimaryKey);
						
						return;
					}

					return;
				}

				// For an ordinary cell, marks the event handled and shows the editing control for
				// the row's database object in this column.
				editingStartedCallback?.Invoke();

				MsiDataObject dataObject = ((TableEditorRow)dataGridCell.DataContext).DatabaseRow?[this.TableEditorDataGrid.CurrentCell.Column.Header.ToString()];
				DependencyManager.Find<DataGridCellEditingControlManager>().ShowMsiDataObjectCEC(dataGridCell, dataObject);
			}
		}

		private bool IsEditableTable(MsiDataTable table)
		{
			// System tables are editable only when they are _Streams or _Storages; every table
			// that is not a system table is editable.
			return ("_Streams".Equals(table.TableName)) || ("_Storages".Equals(table.TableName)) || (!table.IsSystemTable);
		}
		#endregion Grid editing and Custom Cell Editing control functionality
	}
}
