using System;
using System.Collections.Generic;
using System.Linq;

using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;
using SelraTix.UI.FileEditor;

namespace SelraTix.Models;

/// <summary>
/// The tables of the table editor, read from one database. The database comes from a provider,
/// so the compare window can point the same registry at another database after the tables were
/// read (RefreshTables then shows the differences as added, modified and deleted rows and tables).
/// Changes reported by the database (rows added, deleted or modified, tables added or dropped) are
/// passed in by the table editor view model and mark the rows and tables of the current session.
/// </summary>
public class TableEditorTableRegistry : NotifyPropertyChangedSupport
{
	private readonly Func<MsiDatabase> _databaseProvider;
	private readonly DirectoryTree _directoryTree;
	private readonly ObservableList<TableEditorTable> _tables = new ObservableList<TableEditorTable>();

	public TableEditorTableRegistry(Func<MsiDatabase> databaseProvider, DirectoryTree directoryTree)
	{
		_databaseProvider = databaseProvider;
		_directoryTree = directoryTree;
	}

	public MsiDatabase Database => _databaseProvider();

	public DirectoryTree DirectoryTree => _directoryTree;

	/// <summary>
	/// All tables, including the ones deleted in this session (their state is Deleted).
	/// </summary>
	public ObservableList<TableEditorTable> Tables => _tables;

	public TableEditorTable FindTable(string tableName)
	{
		return _tables.FirstOrDefault(x => x.TableName.Equals(tableName));
	}

	/// <summary>
	/// The row of the key; null when the table has none (the row list's own index throws for a
	/// missing key).
	/// </summary>
	public static TableEditorRow FindRow(TableEditorTable table, MsiDataRowPrimaryKey primaryKey)
	{
		return table?.Rows.LastOrDefault(x => x.PrimaryKey.Equals(primaryKey));
	}

	/// <summary>
	/// Reads every table of the database as unchanged.
	/// </summary>
	public void InitFromDatabase()
	{
		var database = Database;
		var tables = new List<TableEditorTable>();

		if (database != null && database.IsOpened)
		{
			foreach (var databaseTable in database.Tables)
			{
				var table = new TableEditorTable(this, databaseTable.TableName);
				table.TableNormalized();
				tables.Add(table);
			}
		}

		_tables.Reset(tables);
	}

	public void Clear()
	{
		_tables.Reset(Enumerable.Empty<TableEditorTable>());
	}

	/// <summary>
	/// Reads the rows of every table again and compares them with the rows shown: rows and tables
	/// the database no longer has are marked deleted, new ones added, and changed values modified.
	/// </summary>
	public void RefreshTables()
	{
		var database = Database;
		if (database == null)
		{
			return;
		}

		foreach (var table in _tables.ToList())
		{
			if (database.FindTable(table.TableName) == null)
			{
				table.TableDeleted();
				continue;
			}

			RefreshRows(table);
		}

		var newTables = database.Tables
			.Where(x => FindTable(x.TableName) == null)
			.Select(x =>
			{
				var table = new TableEditorTable(this, x.TableName);
				foreach (var row in table.Rows)
				{
					row.RowAdded();
				}

				return table;
			})
			.ToList();

		_tables.AddRange(newTables);
	}

	public void SortTables()
	{
		_tables.Reset(_tables.OrderBy(x => x.TableName, StringComparer.Ordinal).ToList());
	}

	/// <summary>
	/// After a save every change is final: deleted rows and tables go, the rest is unchanged.
	/// </summary>
	public void NormalizeTables()
	{
		_tables.RemoveRange(_tables.Where(x => x.SessionState == SessionStateEnum.Deleted).ToList());

		foreach (var table in _tables)
		{
			table.Rows.RemoveRange(table.Rows.Where(x => x.SessionState == SessionStateEnum.Deleted).ToList());
			foreach (var row in table.Rows)
			{
				row.RowNormalized();
			}

			table.TableNormalized();
		}
	}

	public void OnTableAdded(MsiDataTable databaseTable)
	{
		var table = FindTable(databaseTable.TableName);
		if (table != null && table.SessionState != SessionStateEnum.Deleted)
		{
			return;
		}

		if (table != null)
		{
			_tables.Remove(table);
		}

		var newTable = new TableEditorTable(this, databaseTable.TableName);
		foreach (var row in newTable.Rows)
		{
			row.RowAdded();
		}

		_tables.Add(newTable);
	}

	/// <summary>
	/// A table whose columns were edited is read again; its rows keep their values, so only the
	/// table counts as modified.
	/// </summary>
	public void OnTableSchemaChanged(MsiDataTable databaseTable)
	{
		var table = new TableEditorTable(this, databaseTable.TableName);
		table.TableNormalized();
		_tables.Add(table);
		table.TableModified();
	}

	public void OnTableDropped(MsiDataTable databaseTable)
	{
		var table = FindTable(databaseTable.TableName);
		if (table == null)
		{
			return;
		}

		// A table added in this session simply goes; a loaded one stays listed as deleted.
		if (table.SessionState == SessionStateEnum.Added)
		{
			_tables.Remove(table);
		}
		else
		{
			table.TableDeleted();
		}
	}

	public void OnRowsAdded(IEnumerable<MsiDataRow> addedRows)
	{
		foreach (var group in addedRows.GroupBy(x => x.Table.TableName))
		{
			var table = FindTable(group.Key);
			if (table == null)
			{
				continue;
			}

			var rows = group.Select(x => new TableEditorRow(table, x)).ToList();
			rows.ForEach(x => x.RowAdded());
			table.AddRows(rows);
		}
	}

	public void OnRowsDeleted(IEnumerable<MsiDataRow> deletedRows)
	{
		foreach (var group in deletedRows.GroupBy(x => x.Table.TableName))
		{
			var table = FindTable(group.Key);
			if (table == null)
			{
				continue;
			}

			var keys = group.Select(x => x.PrimaryKey).Where(x => FindRow(table, x) != null).ToList();
			table.DeleteRows(keys);
		}
	}

	public void OnRowModified(MsiDataObject dataObject)
	{
		var table = FindTable(dataObject.Table.TableName);
		var row = FindRow(table, dataObject.Row.PrimaryKey);
		if (row == null)
		{
			return;
		}

		row.Refresh();
		row.RowModified();
		table.TableModified();
	}

	/// <summary>
	/// The database replaces a row whose key changed; the editor row moves to the new key.
	/// </summary>
	public void OnPrimaryKeyModified(MsiDataRow addedRow, MsiDataRow deletedRow)
	{
		var table = FindTable(addedRow.Table.TableName);
		if (table == null)
		{
			return;
		}

		var oldKey = deletedRow.Table.GetPrimaryKeyColumns().Select(x => deletedRow[x.ColumnName].ValueAsString());
		var oldPrimaryKey = new MsiDataRowPrimaryKey(oldKey);
		if (FindRow(table, oldPrimaryKey) == null)
		{
			OnRowsAdded(addedRow.ToSingletonList());
			return;
		}

		table.UpdatePrimaryKey(oldPrimaryKey, addedRow.PrimaryKey);
		FindRow(table, addedRow.PrimaryKey)?.RowModified();
		table.TableModified();
	}

	/// <summary>
	/// The rows of a table changed as a whole (e.g. a stream table was rewritten): shown again
	/// from the database, compared by key.
	/// </summary>
	public void OnTableModified(MsiDataTable databaseTable)
	{
		var table = FindTable(databaseTable.TableName);
		if (table != null)
		{
			RefreshRows(table);
		}
	}

	private void RefreshRows(TableEditorTable table)
	{
		var databaseTable = table.DatabaseTable;
		if (databaseTable == null)
		{
			return;
		}

		var databaseRows = databaseTable.Rows.ToList();
		var databaseKeys = new HashSet<MsiDataRowPrimaryKey>(databaseRows.Select(x => x.PrimaryKey));

		var deletedKeys = table.Rows
			.Where(x => x.SessionState != SessionStateEnum.Deleted && !databaseKeys.Contains(x.PrimaryKey))
			.Select(x => x.PrimaryKey)
			.ToList();
		if (deletedKeys.Count > 0)
		{
			table.DeleteRows(deletedKeys);
		}

		var rowsByKey = new Dictionary<MsiDataRowPrimaryKey, TableEditorRow>();
		foreach (var row in table.Rows)
		{
			rowsByKey[row.PrimaryKey] = row;
		}

		var addedRows = new List<TableEditorRow>();
		foreach (var databaseRow in databaseRows)
		{
			rowsByKey.TryGetValue(databaseRow.PrimaryKey, out var row);
			if (row == null || row.SessionState == SessionStateEnum.Deleted)
			{
				var newRow = new TableEditorRow(table, databaseRow);
				newRow.RowAdded();
				addedRows.Add(newRow);
				continue;
			}

			var changed = table.Columns
				.Where(x => !(x is TableEditorTargetPathColumn) && x.DataType != typeof(System.IO.Stream) && databaseTable.HasColumn(x.ColumnName))
				.Any(x => !MsiDatabaseUtils.AreObjectsEqual(row[x.ColumnName].Value, databaseRow[x.ColumnName].Value));

			if (changed)
			{
				row.Refresh(databaseRow);
				row.RowModified();
			}
		}

		if (addedRows.Count > 0)
		{
			table.AddRows(addedRows);
		}

		table.TableModified();
	}
}
