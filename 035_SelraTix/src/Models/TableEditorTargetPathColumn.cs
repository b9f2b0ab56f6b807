using SelraTix.Database;

namespace SelraTix.Models;

/// <summary>
/// Special class for the Target Path concept, as this is a computed property, there are special rules
/// for tables that contain this column.
/// </summary>
public class TableEditorTargetPathColumn : TableEditorColumn
{
	public const string TargetPathColumnName = "TargetPath";

	/// <summary>
	/// Appended only to Directory, Component and File, and always read-only because its value is
	/// computed.
	/// </summary>
	public TableEditorTargetPathColumn(TableEditorTable table) : base(table,
		TargetPathColumnName)
	{
		DataType = typeof(string);
		IsReadOnly = true;
	}
}
