/*
 * Holds the schema settings for one column of an MsiDataTable. Every setter first refuses changes
 * once the owning table has been added to the database. Renaming, changing the type, clearing the
 * primary-key flag and turning on the required flag also check the table's existing rows before
 * the new value is stored. AddedToTable decides whether those row checks apply. After the
 * primary-key flag changes on an added column, the table's primary keys are reset.
 */
using SelraTix.Commons;
using SelraTix.Database.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Database
{
    public class MsiDataColumn
    {
        /// <summary>
        /// Owning table, fixed at construction; all name lookups and row scans go through it.
        /// </summary>
        private readonly MsiDataTable _table;
        private string _columnName;
        private Type _dataType;
        private bool _isPrimaryKey;
        private bool _isRequired;
        private bool _isLocalizable;
        private bool _isTemporary;
        private int _size;
        private bool _isReadOnly;

        /// <summary>
        /// A new column has no name, so AddedToTable is false until it is named and the table
        /// returns this instance for that name.
        /// </summary>
        internal MsiDataColumn(MsiDataTable table)
        {
            _table = table;
        }

        public MsiDataTable Table => _table;



        public string ColumnName
        {
            get => _columnName;
            set
            {
                // The frozen-schema check runs before the uniqueness check, so a table in the
                // database rejects any rename.
                ValidateTableAdded();
                ValidateUniqueColumnName(value);
                _columnName = value;
            }
        }

        public Type DataType
        {
            get => _dataType;
            set
            {
                ValidateTableAdded();
                ValidateDataTypeChange(value);
                _dataType = value;
            }
        }

        public bool IsPrimaryKey
        {
            get => _isPrimaryKey;
            set
            {
                ValidateTableAdded();
                ValidatePrimaryKeyChange(value);
                _isPrimaryKey = value;
                // The flag is stored before the reset, so ResetPrimaryKeys sees the new value when
                // it rebuilds the table's keys.
                if (AddedToTable)
                {
                    _table.ResetPrimaryKeys();
                }
            }
        }

        public bool IsRequired
        {
            get => _isRequired;
            set
            {
                ValidateTableAdded();
                ValidateRequiredChange(value);
                _isRequired = value;
            }
        }

        public bool IsLocalizable
        {
            get => _isLocalizable;
            set
            {
                ValidateTableAdded();
                _isLocalizable = value;
            }
        }

        public bool IsTemporary
        {
            get => _isTemporary;
            set
            {
                ValidateTableAdded();
                _isTemporary = value;
            }
        }

        public int Size
        {
            get => _size;
            set
            {
                ValidateTableAdded();
                _size = value;
            }
        }

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set
            {
                ValidateTableAdded();
                _isReadOnly = value;
            }
        }

        /// <summary>
        /// The instance comparison matters: a different column that has the same name in the table
        /// does not make this one count as added, and a null name always yields false.
        /// </summary>
        public bool AddedToTable => _columnName != null && _table.GetColumn(_columnName) != null && ReferenceEquals(_table.GetColumn(_columnName), this);

        /// <summary>
        /// Checked only when the name really changes on an added column; setting the same name
        /// again, or naming a column not yet in a table, skips the lookup.
        /// </summary>
        private void ValidateUniqueColumnName(string incomingColumnName)
        {
            if (_columnName != incomingColumnName && AddedToTable)
            {
                var columnWithSameName = _table.GetColumn(incomingColumnName);
                if (columnWithSameName != null)
                {
                    throw new NotSupportedException("Column with name " + incomingColumnName + " already exists.");
                }
            }
        }


        /// <summary>
        /// Only clearing the flag on a current key column of an added column is checked. Each row
        /// gets a key made from the string values of the remaining key columns; if Distinct leaves
        /// fewer keys than rows, two rows would collide. Example: rows (A,1) and (A,2) keyed on two
        /// columns; dropping the second leaves A and A, so 1 &lt; 2 and it throws.
        /// </summary>
        private void ValidatePrimaryKeyChange(bool incomingPKValue)
        {
            if (incomingPKValue == false && _isPrimaryKey && AddedToTable)
            {
                var otherPrimaryKeys = _table.Columns.Where(x => x.IsPrimaryKey).ToList();
                // This column is removed so that only the key columns that remain after the change
                // form each row's key.
                otherPrimaryKeys.Remove(this);
                var primaryKeys = new List<MsiDataRowPrimaryKey>();
                var rows = _table.Rows;
                foreach (var row in rows)
                {
                    primaryKeys.Add(new MsiDataRowPrimaryKey(otherPrimaryKeys.Select(x => row[x.ColumnName].ValueAsString())));
                }

                if (primaryKeys.Distinct().Count() < rows.Count())
                {
                    throw new PrimaryKeyViolatedException("Updating `" + _columnName + "` column to primary key column results in duplicate rows.");
                }
            }
        }

        /// <summary>
        /// Only narrowing from int to short on an added column is checked, and other type changes
        /// pass unchecked. Each non-empty value must parse as a short, so "40000" fails because it
        /// exceeds 32767, while empty cells are allowed.
        /// </summary>
        private void ValidateDataTypeChange(Type incomingType)
        {
            if (incomingType == typeof(short) && _dataType == typeof(int) && AddedToTable)
            {
                foreach (var row in _table.Rows)
                {
                    var value = row[ColumnName].ValueAsString();
                    if (value.IsNotEmpty() && !short.TryParse(value, out short _))
                    {
                        throw new ValueConvertionException("Cannot convert existing values in the `" + ColumnName + "` from 4 byte integer to 2 byte integer.");
                    }
                }
            }
        }

        /// <summary>
        /// Only switching required on for an added column scans the rows; the first empty cell
        /// throws, and switching required off is never checked.
        /// </summary>
        private void ValidateRequiredChange(bool incomingRequiredValue)
        {
            if (incomingRequiredValue && !_isRequired && AddedToTable)
            {
                foreach (var row in _table.Rows)
                {
                    if (row[ColumnName].Value.IsEmpty())
                    {
                        throw new ValueRequiredException("Some values of the " + _columnName + " column are null. Cannot update column to be required");
                    }
                }
            }
        }

        /// <summary>
        /// Shared guard used by every setter: once the table is in the database, its schema is
        /// frozen.
        /// </summary>
        private void ValidateTableAdded()
        {
            if (_table.AddedToDatabase)
            {
                throw new NotSupportedException("Table Schema changes are supported only for tables that are not added to the database yet.");
            }
        }
    }
}
