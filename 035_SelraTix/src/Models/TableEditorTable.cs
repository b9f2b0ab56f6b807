using System;
using System.Collections.Generic;
using System.Linq;

using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;

namespace SelraTix.Models;

/// <summary>
/// Provides an abstraction for data within a table.
/// </summary>
public class TableEditorTable : NotifyPropertyChangedSupport
{
	/// <summary>
	/// Property names raised by hand after row changes, so both ActiveRows bindings re-read their
	/// computed values.
	/// </summary>
	private const string ActiveRowsProperty = "ActiveRows";
	private const string ActiveRowsCountProperty = "ActiveRowsCount";

	/// <summary>
	/// Tables that get an extra computed TargetPath column appended after their schema columns.
	/// </summary>
	private static readonly IEnumerable<string> TargetPathTables =
		new List<string> { "Directory", "Component", "File" }.AsReadOnly();

	private readonly string _tableName;
	private readonly TableEditorRowList _rows;
	private readonly OrderedDictionary<string, TableEditorColumn> _columns;
	private readonly TableEditorTableRegistry _tableRegistry;
	private SessionStateEnum _sessionState;
	private bool _isVisible;

	public TableEditorTable(
		TableEditorTableRegistry tableRegistry,
		string tableName)
	{
		_tableRegistry = tableRegistry;
		_isVisible = true;
		_rows = new TableEditorRowList(this);
		_columns = new OrderedDictionary<string, TableEditorColumn>();
		// A new table starts as Added; TableModified leaves this state alone, so only
		// TableNormalized or TableDeleted moves it on.
		_sessionState = SessionStateEnum.Added;
		_tableName = tableName;

		// Copy over the columns, also creating an index along the way
		foreach (var column in DatabaseTable.Columns)
		{
			var model = new TableEditorColumn(
				this,
				column.ColumnName)
			{
				DataType = column.DataType,
				IsLocalizable = column.IsLocalizable,
				IsPrimaryKey = column.IsPrimaryKey,
				IsReadOnly = column.IsReadOnly,
				IsRequired = column.IsRequired,
				IsTemporary = column.IsTemporary
			};
			_columns.Add(column.ColumnName, model);
		}

		// Special handling for tables that have a TargetPath
		if (TargetPathTables.Contains(tableName))
		{
			// Add the target path column at the end
			_columns.Add(
				TableEditorTargetPathColumn.TargetPathColumnName,
				new TableEditorTargetPathColumn(this));
		}

		// Read once here so the storage lambda below does not look the table up again inside
		// WithStorage.
		var databaseTable = DatabaseTable;

		// Only _Storages is loaded inside WithStorage; every other table loads its rows directly.
		if ("_Storages".Equals(tableName))
		{
			// Wrap initialization of storage tables inside with storage.
			// This allows us to compress the table without write locks, when its closed.
			TableRegistry.Database.WithStorage(
				() =>
				{
					// Should not be done in constructor of MsiDataTable as it may impact performance. Unlike _Tables and _Columns, there can be any number of entries in _Storages, many of which may not be referenced.
					_rows.AddRange(databaseTable.Rows.Select(row => new TableEditorRow(this, row)));
				});
		}
		else
		{
			_rows.AddRange(databaseTable.Rows.Select(row => new TableEditorRow(this, row)));
		}
	}

	public TableEditorTableRegistry TableRegistry => _tableRegistry;

	public string TableName => _tableName;

	/// <summary>
	/// Gets a reference to a collection of Rows.
	/// </summary>
	/// <value>The Rows.</value>
	/// <remarks>To get only non-deleted rows (to present in the UI), call the ActiveRows property instead</remarks>
	public TableEditorRowList Rows => _rows;

	/// <summary>
	/// Gets a reference to a collection of Rows that haven't been deleted.
	/// </summary>
	/// <value>The ActiveRows.</value>
	public IEnumerable<TableEditorRow> ActiveRows => Rows.ToList().Where(x => x.SessionState != SessionStateEnum.Deleted).ToList();

	/// <summary>
	/// Gets a reference to a count of active rows.
	/// </summary>
	/// <value>The ActiveRowsCount.</value>
	public int ActiveRowsCount => Rows.ToList().Count(x => x.SessionState != SessionStateEnum.Deleted);

	/// <summary>
	/// Gets a collection of the columns represented in this table.
	/// </summary>
	/// <value>The Columns.</value>
	public ICollection<TableEditorColumn> Columns => _columns.Values;

	/// <summary>
	/// Gets a value indicating whether the current table is a system table (may not conform to the InstallerSchema).
	/// </summary>
	/// <value><c>true</c> if the current table is the validation table; otherwise, <c>false</c>.</value>
	public bool IsSystemTable => MsiDatabaseConstants.SystemTables.Contains(TableName);

	/// <summary>
	/// Gets a reference to the underlying Table.
	/// </summary>
	/// <value>The Table.</value>
	public MsiDataTable DatabaseTable => TableRegistry.Database?.FindTable(_tableName);

	/// <summary>
	/// Gets the session state.
	/// </summary>
	/// <value>The session state.</value>
	public SessionStateEnum SessionState
	{
		get => _sessionState;
		private set => SetProperty(ref _sessionState, value);
	}

	/// <summary>
	/// Gets or sets a value indicating whether the current table is visible (usually reflects tabs hidden or not).
	/// </summary>
	/// <value><c>true</c> if the current table is visible; otherwise, <c>false</c>.</value>
	public bool IsVisible
	{
		get => _isVisible;
		set => SetProperty(ref _isVisible, value);
	}

	/// <summary>
	/// Update the primary key of a row by deleting the rows that is there currently and add it back again with the new primary key.
	/// </summary>
	/// <param name="oldKey">The old primary key to use for the deleting the row.</param>
	/// <param name="newKey">The new primary key to use for re-adding the row.</param>
	/// <seealso cref="TableEditorRow.UpdatePrimaryKey" />
	public void UpdatePrimaryKey(MsiDataRowPrimaryKey oldKey, MsiDataRowPrimaryKey newKey)
	{
		// The position is taken before the delete, because deleting an Added row removes it from
		// the list.
		var origRow = _rows[oldKey];
		var oldRowIndex = _rows.IndexOf(origRow);

		// Delete the old row first (must do this because you can't reliably update the primary key and the database would fail)
		DeleteRows(new List<MsiDataRowPrimaryKey> { oldKey });

		// Now reload the new row
		var newDatabaseRow = DatabaseTable.FindRows().Where(newKey).GetSingleResult();

		// A fresh editor row is built from the reloaded database row so it carries the new key.
		var newRow = new TableEditorRow(this, newDatabaseRow);

		// Try to restore the row wherever it was (if deleted)
		var restoreResult = TryRestoreDeletedRows(new List<TableEditorRow> { newRow });

		// If the new key matched a deleted row, that row was revived in place and nothing is
		// inserted.
		if (restoreResult.ToBeAddedRows.Count > 0)
		{
			// Reinserted at the old index so the row keeps its place in the grid.
			_rows.Insert(oldRowIndex, newRow);

			// Notify others we've added a new row
			OnPropertyChanged(ActiveRowsProperty);
			OnPropertyChanged(ActiveRowsCountProperty);
		}

		TableModified();
	}

	/// <summary>
	/// Adds a collection of rows to the current table.
	/// </summary>
	/// <param name="rowsToAdd">The rows to add.</param>
	/// <remarks>If the row has existed before, restore its original state.</remarks>
	public void AddRows(IEnumerable<TableEditorRow> rowsToAdd)
	{
		// An empty input raises no change notifications.
		if (rowsToAdd.Count() > 0)
		{
			var result = TryRestoreDeletedRows(rowsToAdd);

			if (result.ToBeAddedRows.Count > 0)
			{
				// Only rows whose keys matched no deleted row are appended; matched ones were
				// revived by TryRestoreDeletedRows.
				_rows.AddRange(result.ToBeAddedRows);
			}

			if (result.ToBeAddedRows.Count > 0 || result.RestoredRows.Count > 0)
			{
				// We added at least one new row or revived a deleted one
				// So we need to notify the "row changed" listener
				TableModified();
			}

			// Notify others we've added a new row
			OnPropertyChanged(ActiveRowsProperty);
			OnPropertyChanged(ActiveRowsCountProperty);
		}
	}

	/// <summary>
	/// Delete a list of rows based on thier primary keys.
	/// </summary>
	/// <param name="primaryKeys">The list of primary keys to delete.</param>
	public void DeleteRows(IEnumerable<MsiDataRowPrimaryKey> primaryKeys)
	{
		// Each key must exist in the list, since the indexer lookup is not guarded here.
		if (primaryKeys.IsNotEmpty())
		{
			var rowsToRemove = new List<TableEditorRow>();
			foreach (var key in primaryKeys)
			{
				var editorRow = _rows[key];

				// A row added this session is dropped outright, while an existing row is only
				// marked deleted so it can be restored later.
				if (editorRow.SessionState == SessionStateEnum.Added)
				{
					rowsToRemove.Add(editorRow);
				}
				else
				{
					editorRow.RowDeleted();
				}
			}

			if (rowsToRemove.Count > 0)
			{
				// Removals are collected first and done after the loop so the list is not changed
				// while keys are being looked up.
				_rows.RemoveRange(rowsToRemove);
			}

			TableModified();

			OnPropertyChanged(ActiveRowsProperty);
			OnPropertyChanged(ActiveRowsCountProperty);
		}
	}

	/// <summary>
	/// Deletes a range of rows.
	/// </summary>
	/// <param name="rowsToDelete">The rows to delete.</param>
	public void DeleteRows(IEnumerable<TableEditorRow> rowsToDelete)
	{
		if (rowsToDelete.IsNotEmpty())
		{
			foreach (var model in rowsToDelete)
			{
				// Same rule as the key-based overload: Added rows are removed, others are marked
				// deleted.
				if (model.SessionState == SessionStateEnum.Added)
				{
					_rows.Remove(model);
				}
				else
				{
					model.RowDeleted();
				}
			}

			TableModified();

			OnPropertyChanged(ActiveRowsProperty);
			OnPropertyChanged(ActiveRowsCountProperty);
		}
	}

	public bool HasColumn(string columnName)
	{
		// The found column is discarded; only whether the lookup succeeded matters.
		return _columns.TryGetValue(columnName, out TableEditorColumn column);
	}

	/// <summary>
	/// Gets the name of the provided column in the current table.
	/// </summary>
	/// <param name="columnName">Name of the column to get.</param>
	/// <returns>The column matching the column name provided.</returns>
	public TableEditorColumn GetColumn(string columnName)
	{
		// An unknown name throws rather than returning null, so check with HasColumn first.
		return _columns[columnName];
	}

	public void TableDeleted()
	{
		SessionState = SessionStateEnum.Deleted;

		OnPropertyChanged(ActiveRowsProperty);
		OnPropertyChanged(ActiveRowsCountProperty);
	}

	/// <summary>
	/// Notifies the current table that it's been modified.
	/// </summary>
	public void TableModified()
	{
		// Added and Deleted tables are left unchanged here; only Normal or Modified tables are
		// recomputed from their rows.
		if (_sessionState == SessionStateEnum.Modified || _sessionState == SessionStateEnum.Normal)
		{
			// Deleted should be set explicitly
			// Added it normal unless rows are added or modified. No changes can result in Added.
			// Check the rows to figure out which

			var groups = Rows.GroupBy(x => x.SessionState).Select(g => g.Key);

			// With more than one distinct row state, the table counts as Modified, e.g. Normal
			// plus Added rows.
			if (groups.Count() > 1)
			{
				// This implies a mix of Modified and Added or Normal
				// In this case, we set the state as Modified
				SessionState = SessionStateEnum.Modified;
			}
			else if (groups.Count() == 1)
			{
				var nextState = groups.ElementAt(0);

				// Even if every row shares the same Added or Deleted state, the table is reported
				// as Modified, not Added or Deleted.
				if (nextState == SessionStateEnum.Added || nextState == SessionStateEnum.Deleted)
				{
					// This implies all rows have changed (this shouldn't happen under normal circumstances), then set as modified
					SessionState = SessionStateEnum.Modified;
				}
				else
				{
					// All rows are Normal, or all are Modified.
					SessionState = nextState;
				}
			}
		}
	}

	/// <summary>
	/// Tells the table it's been normalalized, thus shouldn't contain any modified rows.
	/// </summary>
	public void TableNormalized()
	{
		SessionState = SessionStateEnum.Normal;
	}

	/// <summary>
	/// Determines whether the schemas of two tables are equal.
	/// </summary>
	/// <param name="table2">The second table to compare schemas with.</param>
	/// <returns>Returns <c>true</c> if table schemas are equal; otherwise <c>false</c></returns>
	public bool AreSchemasEqual(TableEditorTable table2)
	{
		var table1 = this;

		// Table names must match exactly, with case-sensitive ordinal comparison.
		if (table1 == null || table2 == null || !table1.TableName.Equals(table2.TableName))
		{
			return false;
		}

		// Two empty tables are never considered equal.
		if (table1.Columns.Count <= 0 || table2.Columns.Count <= 0 || table1.Columns.Count != table2.Columns.Count)
		{
			return false;
		}

		var columnCounter = 0;

		foreach (var col in table1.Columns)
		{
			if (columnCounter >= table2.Columns.Count)
			{
				return false;
			}

			// Columns are compared by position, so the same columns in a different order count as
			// unequal.
			var otherCol = table2.Columns.ElementAt(columnCounter);

			if (!col.ColumnName.Equals(otherCol.ColumnName) || !col.DataType.Equals(otherCol.DataType) ||
				!col.IsLocalizable.Equals(otherCol.IsLocalizable) || !col.IsPrimaryKey.Equals(otherCol.IsPrimaryKey) ||
				!col.IsReadOnly.Equals(otherCol.IsReadOnly) || !col.IsRequired.Equals(otherCol.IsRequired) ||
				!col.IsTemporary.Equals(otherCol.IsTemporary) || !col.Size.Equals(otherCol.Size))
			{
				return false;
			}

			columnCounter++;
		}

		return true;
	}

	/// <summary>
	/// When new rows are added, we first should check that index to see if any of those rows
	/// conflict with any deleted rows. If so, we need to just restore the old row instead
	/// of creating a new row
	/// </summary>
	/// <param name="addedRows"></param>
	/// <returns></returns>
	private RestoreDeletedRowsResult TryRestoreDeletedRows(IEnumerable<TableEditorRow> addedRows)
	{
		var result = new RestoreDeletedRowsResult();

		// Pairs deleted rows with added rows by primary key, and is evaluated lazily on each use.
		var matchingDeletedRows = _rows.Where(x => x.SessionState == SessionStateEnum.Deleted).Join(addedRows, del => del.PrimaryKey, add => add.PrimaryKey, (del, add) => new { Del = del, Add = add });
		// Added rows whose keys match no deleted row are real new rows.
		var trueAdds = addedRows.Except(matchingDeletedRows.Select(x => x.Add)).ToList();

		foreach (var combinedRow in matchingDeletedRows)
		{
			// This is a restored row
			combinedRow.Del.RowNormalized();

			// Change the values as needed
			foreach (var col in Columns.Where(x => !x.IsPrimaryKey))
			{
				// TargetPath is computed from other columns, so it is refreshed rather than
				// copied.
				if (col is TableEditorTargetPathColumn)
				{
					// Target Path column is a relationship of multiple columns, so need
					// to be refreshed
					((TableEditorTargetPathCell)combinedRow.Del[col.ColumnName])
						.Refresh();
				}
				else
				{
					// Non-key values are taken from the added row; the key already matches.
					combinedRow.Del[col.ColumnName].Value =
						combinedRow.Add[col.ColumnName].Value;
				}
			}

			result.AddRestored(combinedRow.Del);
		}

		trueAdds.ForEach(x => { result.AddToBeAdded(x); });

		return result;
	}

	/// <summary>
	/// Bundles the results of attempting to restore deleted rows.
	/// </summary>
	private class RestoreDeletedRowsResult
	{
		private readonly List<TableEditorRow> _restoredRows = new List<TableEditorRow>();
		private readonly List<TableEditorRow> _toBeAddedRows = new List<TableEditorRow>();

		public IReadOnlyCollection<TableEditorRow> RestoredRows => _restoredRows.AsReadOnly();

		public IReadOnlyCollection<TableEditorRow> ToBeAddedRows => _toBeAddedRows.AsReadOnly();

		public void AddRestored(TableEditorRow row)
		{
			_restoredRows.Add(row);
		}

		public void AddToBeAdded(TableEditorRow row)
		{
			_toBeAddedRows.Add(row);
		}
	}
}
