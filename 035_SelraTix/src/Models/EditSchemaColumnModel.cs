using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;

namespace SelraTix.Models;

public class EditSchemaColumnModel : NotifyDataErrorInfoSupport
{
	/// <summary>
	/// The image presented that represents the primary key column in the child table model.
	/// </summary>
	private const string ImageUrl =
		"pack://application:,,,/SelraTix;component/Resources/Icons/key.ico";

	/// <summary>
	/// The display names double as keys for the SelectedDataType setter, so they must stay in step
	/// with the getter.
	/// </summary>
	public static readonly OrderedDictionary<string, Type> TypeLookup =
		new OrderedDictionary<string, Type>
		{
			{ "Short Integer", typeof(short) },
			{ "Long Integer", typeof(int) },
			{ "String", typeof(string) },
			{ "Localizable String", typeof(string) },
			{ "Binary", typeof(Stream) }
		};

	private readonly EditSchemaModel _parentModel;
	private readonly MsiDataColumn _underlyingColumn;
	private string _columnName;
	private Type _dataType;
	private bool _isPrimaryKey;
	private bool _isRequired;
	private bool _isLocalizable;
	private int _size;
	private string _defaultValue;

	public EditSchemaColumnModel(
		EditSchemaModel parentModel,
		MsiDataColumn underlyingColumn)
	{
		_parentModel = parentModel;
		_underlyingColumn = underlyingColumn;
		_columnName = underlyingColumn.ColumnName;
		_dataType = underlyingColumn.DataType;
		_isPrimaryKey = underlyingColumn.IsPrimaryKey;
		_isRequired = underlyingColumn.IsRequired;
		_isLocalizable = underlyingColumn.IsLocalizable;
		_size = underlyingColumn.Size;
	}

	/// <summary>
	/// Only string types take a user-set size, because integers and binary get fixed sizes.
	/// </summary>
	public bool IsSizeEnabled => DataType != typeof(short) && DataType != typeof(int) && DataType != typeof(Stream);

	[PropertyValidator(nameof(ColumnName), Validator = typeof(FieldRequiredValidator),
		Error = "Column Name is required.", UpdateSourceOnError = true)]
	[PropertyValidator(nameof(ColumnName), Validator = typeof(UniqueColumnNameValidator),
		Error = "Column Name must be unique.", UpdateSourceOnError = true)]
	public string ColumnName
	{
		get => _columnName;
		set
		{
			SetProperty(ref _columnName, value);
			// Have to explicitly re-validate in case our validator determines changes
			ValidateProperty(nameof(ColumnName));
		}
	}

	[PropertyValidator(nameof(SelectedDataType), Validator = typeof(FieldRequiredValidator),
		Error = "Data Type is required.", UpdateSourceOnError = true)]
	[PropertyValidator(nameof(SelectedDataType), Validator = typeof(DataTypeColumnValidator),
		Error = "Cannot convert existing values in column from 4 byte integer to 2 byte integer.",
		UpdateSourceOnError = true)]
	public string SelectedDataType
	{
		get
		{
			// String is checked before the table lookup because two entries share typeof(string),
			// which would make SingleOrDefault throw.
			if (typeof(string).Equals(DataType) && IsLocalizable)
			{
				return "Localizable String";
			}

			if (typeof(string).Equals(DataType) && !IsLocalizable)
			{
				return "String";
			}

			return TypeLookup.Where(x => x.Value.Equals(DataType))
				.Select(x => x.Key)
				.SingleOrDefault();
		}
		set
		{
			// Null leaves the type unchanged but still raises change and validation.
			if (value != null)
			{
				DataType = TypeLookup[value];

				// The data type model during load may have established this
				if ("Localizable String".Equals(value))
				{
					IsLocalizable = true;
				}
				else if ("String".Equals(value))
				{
					IsLocalizable = false;
				}

				// If changed to something else, try not to keep this value but default to
				// a sensible default
				if (typeof(short).Equals(DataType))
				{
					// Integer types get fixed sizes: 2 for short, 4 for int, and 0 for binary.
					Size = 2;
				}
				else if (typeof(int).Equals(DataType))
				{
					Size = 4;
				}
				else if (typeof(Stream).Equals(DataType))
				{
					Size = 0;
				}
			}

			// Need to force a raise of the property change just in case it has changed
			OnPropertyChanged(nameof(SelectedDataType));

			// Ensure we re-validate input when the value changes
			ValidateProperty(nameof(SelectedDataType));
		}
	}

	public Type DataType
	{
		get => _dataType;
		set
		{
			SetPropertyWithValidaton(
				val => _dataType = val,
				value);
			OnPropertyChanged(nameof(IsSizeEnabled));
			OnPropertyChanged(nameof(IsDefaultValueEnabled));
		}
	}

	public bool IsPrimaryKey
	{
		get => _isPrimaryKey;
		set
		{
			SetProperty(ref _isPrimaryKey, value);
		}
	}

	public bool IsRequired
	{
		get => _isRequired;
		set
		{
			// Any change to required clears the default, and validation runs again when the
			// default is set.
			SetProperty(ref _isRequired, value);
			DefaultValue = null;
			OnPropertyChanged(nameof(IsDefaultValueEnabled));
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="EditSchemaColumnModel"/> is localizable.
	/// </summary>
	/// <value><c>true</c> if localizable; otherwise, <c>false</c>.</value>
	public bool IsLocalizable
	{
		get => _isLocalizable;
		set
		{
			SetProperty(ref _isLocalizable, value);
		}
	}

	public int Size
	{
		get => _size;
		set
		{
			SetProperty(ref _size, value);
		}
	}

	/// <summary>
	/// Gets the parent model.
	/// </summary>
	/// <value>The parent model.</value>
	public EditSchemaModel ParentModel => _parentModel;

	[PropertyValidator(nameof(DefaultValue), Validator = typeof(DefaultValueRequiredValidator),
		Error = "Default Value is required.", UpdateSourceOnError = true)]
	public string DefaultValue
	{
		get => _defaultValue;
		set
		{
			SetProperty(ref _defaultValue, value);
		}
	}

	/// <summary>
	/// Binary columns never take a default value.
	/// </summary>
	public bool IsDefaultValueEnabled => IsRequired && DataType != typeof(Stream);

	public string Image => ImageUrl;

	public MsiDataColumn UnderlyingColumn => _underlyingColumn;

	public void CommitChanges()
	{
		_underlyingColumn.ColumnName = ColumnName;
		_underlyingColumn.DataType = DataType;
		_underlyingColumn.IsPrimaryKey = IsPrimaryKey;
		_underlyingColumn.IsLocalizable = IsLocalizable;
		_underlyingColumn.Size = Size;

		// 1) set default value
		if (IsRequired && DefaultValue.IsNotEmpty())
		{
			// Set the default value on each row of the table
			foreach (var row in ParentModel.UnderlyingTable.Rows)
			{
				if (row[ColumnName].ValueAsString().IsEmpty())
				{
					row[ColumnName].Value = DefaultValue;
				}
			}
		}

		_underlyingColumn.IsRequired = IsRequired;
	}

	private class DefaultValueRequiredValidator : IPropertyValidator
	{
		public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
		{
			var model = (EditSchemaColumnModel)sender;

			if (!model.IsDefaultValueEnabled)
			{
				// Not applicable
				return true;
			}

			// Any non-empty default passes; without one, it passes only if every existing row
			// already has a value.
			if (objectToValidate is string val && val.IsNotEmpty())
			{
				return true;
			}

			var column = model.ParentModel.UnderlyingTable.GetColumn(model.ColumnName);

			if (column == null)
			{
				return true;
			}

			var rows = model.ParentModel.UnderlyingTable.Rows;

			// No rows - effectively meaningless to check
			if (rows.IsEmpty())
			{
				return true;
			}

			if (rows.All(row => row[model.ColumnName].ValueAsString().IsNotEmpty()))
			{
				// Meets the condition, nothing to do
				return true;
			}

			return false;
		}
	}

	private class UniqueColumnNameValidator : IPropertyValidator
	{
		public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
		{
			var model = (EditSchemaColumnModel)sender;

			// Checks the whole parent list, not just this column, so any duplicate name fails
			// every column.
			return model.ParentModel.Columns.Select(x => x.ColumnName).Distinct().Count() ==
				model.ParentModel.Columns.Count;
		}
	}

	private class DataTypeColumnValidator : IPropertyValidator
	{
		public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
		{
			if (objectToValidate == null ||
				(objectToValidate is string possibleString && possibleString.IsEmpty()))
			{
				return true;
			}

			var model = (EditSchemaColumnModel)sender;

			// Attempt to verify that putting a limited column type like a short integer would be possible
			if (TypeLookup[objectToValidate.SafeToString()] == typeof(short))
			{
				// Check all values in the column
				if (model.UnderlyingColumn.Table.Rows.IsNotEmpty())
				{
					foreach (var row in model.UnderlyingColumn.Table.Rows)
					{
						var rowValue = row[model.ColumnName].ValueAsString();

						// Only care if we have a value
						if (rowValue.IsNotEmpty() && !short.TryParse(rowValue, out var _))
						{
							return false;
						}
					}
				}
			}

			return true;
		}
	}
}
