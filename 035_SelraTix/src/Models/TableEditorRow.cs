using System.Collections.Generic;
using System.Linq;

using SelraTix.Database;
using SelraTix.Presentation;

namespace SelraTix.Models;

/// <summary>
/// One row of a table in the table editor: the database row, one cell per editor column and the
/// row's state in the current session. The primary key is taken when the row is created, so the
/// row list can find the row by it even after the database row is gone (deleted rows stay listed
/// until the table is normalized).
/// </summary>
public class TableEditorRow : NotifyPropertyChangedSupport
{
	private readonly TableEditorTable _table;
	private MsiDataRow _databaseRow;
	private readonly MsiDataRowPrimaryKey _primaryKey;
	private readonly Dictionary<string, TableEditorCell> _cells = new Dictionary<string, TableEditorCell>();
	private SessionStateEnum _sessionState;
	private bool _isSelected;

	public TableEditorRow(TableEditorTable table, MsiDataRow databaseRow)
	{
		_table = table;
		_databaseRow = databaseRow;
		_primaryKey = databaseRow.PrimaryKey;
		// A row read while the table is loaded is unchanged; rows created later are marked by the
		// table registry when the database reports them as added.
		_sessionState = SessionStateEnum.Normal;

		foreach (var column in table.Columns)
		{
			_cells[column.ColumnName] = column is TableEditorTargetPathColumn
				? new TableEditorTargetPathCell(this, column)
				: new TableEditorCell(this, column);
		}
	}

	public TableEditorTable Table => _table;

	/// <summary>
	/// The database row; when the row read at creation is no longer in its table (a deleted row
	/// that was added again), the row of the same key in the current table.
	/// </summary>
	public MsiDataRow DatabaseRow
	{
		get
		{
			if (_databaseRow != null && !_databaseRow.AddedToTable)
			{
				var current = _table.DatabaseTable?.FindRows().Where(_primaryKey).GetSingleResult();
				if (current != null)
				{
					_databaseRow = current;
				}
			}

			return _databaseRow;
		}
	}

	public MsiDataRowPrimaryKey PrimaryKey => _primaryKey;

	/// <summary>
	/// The cell of the named column; null for a column the table does not have.
	/// </summary>
	public TableEditorCell this[string columnName] => _cells.TryGetValue(columnName, out var cell) ? cell : null;

	public IEnumerable<TableEditorCell> Cells => _cells.Values;

	public SessionStateEnum SessionState
	{
		get => _sessionState;
		private set
		{
			SetProperty(ref _sessionState, value);
			// Cells show the row state unless they carry their own change.
			foreach (var cell in _cells.Values)
			{
				cell.OnRowStateChanged();
			}
		}
	}

	public bool IsSelected
	{
		get => _isSelected;
		set => SetProperty(ref _isSelected, value);
	}

	public void RowAdded()
	{
		SessionState = SessionStateEnum.Added;
	}

	/// <summary>
	/// An added row stays added when one of its values changes.
	/// </summary>
	public void RowModified()
	{
		if (_sessionState == SessionStateEnum.Normal)
		{
			SessionState = SessionStateEnum.Modified;
		}
	}

	public void RowDeleted()
	{
		SessionState = SessionStateEnum.Deleted;
	}

	/// <summary>
	/// Makes the row and its cells unchanged again and takes the current values as original ones
	/// (after a save, or when a deleted row is restored).
	/// </summary>
	public void RowNormalized()
	{
		foreach (var cell in _cells.Values)
		{
			cell.Normalize();
		}

		SessionState = SessionStateEnum.Normal;
	}

	/// <summary>
	/// Re-reads every cell from the database row, e.g. after the row was changed outside the table
	/// editor.
	/// </summary>
	public void Refresh(MsiDataRow databaseRow)
	{
		_databaseRow = databaseRow;
		Refresh();
	}

	public void Refresh()
	{
		foreach (var cell in _cells.Values)
		{
			cell.Refresh();
		}
	}
}

/// <summary>
/// Order of primary keys for stable sorting of editor rows: value by value, ordinally; a shorter
/// key sorts first.
/// </summary>
public static class MsiDataRowPrimaryKeyExtensions
{
	public static int CompareTo(this MsiDataRowPrimaryKey first, MsiDataRowPrimaryKey second)
	{
		var count = System.Math.Min(first.Values.Count, second.Values.Count);
		for (var i = 0; i < count; i++)
		{
			var result = string.CompareOrdinal(first.Values[i], second.Values[i]);
			if (result != 0)
			{
				return result;
			}
		}

		return first.Values.Count.CompareTo(second.Values.Count);
	}
}
