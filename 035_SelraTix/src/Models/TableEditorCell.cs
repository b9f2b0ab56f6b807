using SelraTix.Database;
using SelraTix.Presentation;

namespace SelraTix.Models;

/// <summary>
/// One cell of the table editor. Value is what the grid shows; it is read from the database cell
/// (DatabaseObject) and written back to it. OriginalValue is the value the cell had when the table
/// was loaded or last saved; a cell whose value differs from it is Modified.
/// </summary>
public class TableEditorCell : NotifyPropertyChangedSupport
{
	/// <summary>
	/// What a binary (stream) cell shows; the stream itself is read only by the cell editor.
	/// </summary>
	public const string BinaryDataText = "[Binary Data]";

	private readonly TableEditorRow _row;
	private readonly TableEditorColumn _column;
	private object _value;
	private object _originalValue;
	private bool _isModified;

	public TableEditorCell(TableEditorRow row, TableEditorColumn column)
	{
		_row = row;
		_column = column;
		_value = ReadValue();
		_originalValue = _value;
	}

	public TableEditorRow Row => _row;

	public TableEditorColumn Column => _column;

	/// <summary>
	/// The database cell behind this one; null for computed columns.
	/// </summary>
	public virtual MsiDataObject DatabaseObject =>
		_row.DatabaseRow != null && _row.DatabaseRow.Table.HasColumn(_column.ColumnName) ? _row.DatabaseRow[_column.ColumnName] : null;

	public object OriginalValue => _originalValue;

	/// <summary>
	/// Setting it writes through to the database cell of a row that is still in its table (the
	/// database publishes the change, and the table registry marks the row); other rows, binary
	/// and computed cells only keep the value.
	/// </summary>
	public object Value
	{
		get => _value;
		set
		{
			// Binary cells show only whether they hold data; their streams are written by the
			// cell editor.
			var dataObject = DatabaseObject;
			if (dataObject != null && dataObject.Column.DataType != typeof(System.IO.Stream) &&
				_row.DatabaseRow.AddedToTable && !MsiDatabaseUtils.AreObjectsEqual(dataObject.Value, value))
			{
				dataObject.Value = value;
				value = dataObject.Value;
			}

			UpdateValue(value);
		}
	}

	/// <summary>
	/// Modified when the value differs from the original one; otherwise the state of the row.
	/// </summary>
	public SessionStateEnum SessionState => _isModified && _row.SessionState == SessionStateEnum.Modified
		? SessionStateEnum.Modified
		: _row.SessionState == SessionStateEnum.Modified ? SessionStateEnum.Normal : _row.SessionState;

	public string ValueAsString()
	{
		return _value?.ToString() ?? string.Empty;
	}

	/// <summary>
	/// Re-reads the value from the database cell.
	/// </summary>
	public virtual void Refresh()
	{
		UpdateValue(ReadValue());
	}

	internal void Normalize()
	{
		_originalValue = _value;
		_isModified = false;
		OnPropertyChanged(nameof(OriginalValue));
		OnPropertyChanged(nameof(SessionState));
	}

	internal void OnRowStateChanged()
	{
		OnPropertyChanged(nameof(SessionState));
	}

	protected virtual object ReadValue()
	{
		var dataObject = DatabaseObject;
		if (dataObject == null || !_row.DatabaseRow.AddedToTable && _row.SessionState == SessionStateEnum.Deleted)
		{
			return _value;
		}

		if (dataObject.Column.DataType == typeof(System.IO.Stream))
		{
			// Each read opens the stream, which is closed at once; only whether there is data is
			// kept.
			var stream = dataObject.Value;
			(stream as System.IDisposable)?.Dispose();
			return stream == null ? null : BinaryDataText;
		}

		return dataObject.Value;
	}

	private void UpdateValue(object value)
	{
		_value = value;
		_isModified = !MsiDatabaseUtils.AreObjectsEqual(_originalValue, _value);
		if (_isModified)
		{
			// A changed value makes an unchanged row modified (e.g. a deleted row restored with
			// other values).
			_row.RowModified();
		}

		OnPropertyChanged(nameof(Value));
		OnPropertyChanged(nameof(SessionState));
	}
}
