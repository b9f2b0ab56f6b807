using SelraTix.Database;
using SelraTix.Presentation;
using SelraTix.Utils;

namespace SelraTix.Models;

/// <summary>
/// Model representing a column that data can be input for row creation.
/// </summary>
public class AddRowModel : NotifyPropertyChangedSupport
{
	private readonly string columnDescription;
	private readonly MsiDataObject dataObject;

	/// <summary>
	/// Initializes a new instance of the <see cref="AddRowModel"/> class.
	/// </summary>
	public AddRowModel(MsiDataObject dataObject)
	{
		this.dataObject = dataObject;
		// The description is built once in the constructor and is not refreshed if the column
		// changes.
		columnDescription = ColumnDescriptionUtils.CreateColumnDescription(dataObject.Column);
	}

	public MsiDataObject DataObject => dataObject;

	public MsiDataColumn DataColumn => dataObject.Column;

	/// <summary>
	/// Gets the name of the modeled column.
	/// </summary>
	public string Name => dataObject.Column.ColumnName;

	/// <summary>
	/// Gets the column description that is displayed to the user.
	/// </summary>
	/// <remarks>This is used in place of the column name as the presented name in the UI.</remarks>
	public string ColumnDescription => columnDescription;

	/// <summary>
	/// Gets a value indicating whether a value for this column is required.
	/// </summary>
	/// <value><c>true</c> if required; otherwise, <c>false</c>.</value>
	public bool IsRequired => dataObject.Column.IsRequired;

	/// <summary>
	/// Gets a value indicating whether this instance is primary key.
	/// </summary>
	/// <value><c>true</c> if this instance is primary key; otherwise, <c>false</c>.</value>
	public bool IsPrimaryKey => dataObject.Column.IsPrimaryKey;

	/// <summary>
	/// Gets a value indicating whether this instance is required and empty.
	/// </summary>
	/// <value><c>true</c> if this instance is required and empty; otherwise, <c>false</c>.</value>
	public bool IsRequiredAndEmpty => dataObject.Column.IsRequired &&
		dataObject.ValueAsString().Length == 0;
}
