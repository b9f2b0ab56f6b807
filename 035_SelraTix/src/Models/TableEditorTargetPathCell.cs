using SelraTix.Database;

namespace SelraTix.Models;

/// <summary>
/// The computed TargetPath cell of the Directory, Component and File tables: the install path the
/// row resolves to, taken from the directory tree of the table registry. It has no database cell
/// and is refreshed, not written.
/// </summary>
public class TableEditorTargetPathCell : TableEditorCell
{
	public TableEditorTargetPathCell(TableEditorRow row, TableEditorColumn column)
		: base(row, column)
	{
	}

	public override MsiDataObject DatabaseObject => null;

	protected override object ReadValue()
	{
		var directoryTree = Row?.Table?.TableRegistry?.DirectoryTree;
		var databaseRow = Row?.DatabaseRow;
		if (directoryTree == null || databaseRow == null || !databaseRow.AddedToTable)
		{
			return null;
		}

		return directoryTree.GetMsiTargetPath(databaseRow);
	}
}
