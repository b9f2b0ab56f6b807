/*
 * Builds one-line readable summaries of table columns, such as "Name: String[72], Primary Key,
 * Required". The two overloads, one for TableEditorColumn and one for MsiDataColumn, run the same
 * steps. Each writes the column name, the mapped type label and the size in brackets, then appends
 * flag labels in a fixed order. The static TypeLookup table is filled once in the static
 * constructor and is the only shared state.
 */
using SelraTix.Database;
using SelraTix.Models;
using System;
using System.Collections.Generic;

namespace SelraTix.Utils
{
    public static class ColumnDescriptionUtils
    {
        /// <summary>
        /// Maps only Int16, int, string and Stream. A column whose DataType is any other type, such
        /// as typeof(long), makes the indexer below throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Type, string> TypeLookup = new Dictionary<Type, string>();

        private const string Localizable = "Localizable";
        private const string Required = "Required";
        private const string Key = "Primary Key";
        private const string Temporary = "Temporary";

        private const string Comma = ",";
        private const string Space = " ";
        private const string Infinity = "∞";

        /// <summary>
        /// Runs once before the first member access, so the lookup is always filled before any
        /// description is built.
        /// </summary>
        static ColumnDescriptionUtils()
        {
            TypeLookup[typeof(Int16)] = "Short";
            TypeLookup[typeof(int)] = "Long";
            TypeLookup[typeof(string)] = "String";
            TypeLookup[typeof(System.IO.Stream)] = "Binary";
        }

        public static string CreateColumnDescription(TableEditorColumn column)
        {
            string columnDescription = column.ColumnName + ": ";
            columnDescription += TypeLookup[column.DataType];

            // A size of zero or less is shown as unbounded, so a string column with Size 0 becomes
            // "String[∞]".
            if (column.Size > 0)
            {
                columnDescription += "[" + column.Size.ToString() + "]";
            }
            else
            {
                columnDescription += "[" + Infinity + "]";
            }

            // Flags are appended in the order key, required, localizable, temporary, each preceded
            // by ", ". With no flags set, the text ends at the size bracket.
            if (column.IsPrimaryKey)
            {
                columnDescription += Comma + Space + Key;
            }
            if (column.IsRequired)
            {
                columnDescription += Comma + Space + Required;
            }
            if (column.IsLocalizable)
            {
                columnDescription += Comma + Space + Localizable;
            }
            if (column.IsTemporary)
            {
                columnDescription += Comma + Space + Temporary;
            }

            return columnDescription;
        }

        /// <summary>
        /// Matches the TableEditorColumn overload step for step, so both column kinds give
        /// identical text for identical properties, including the KeyNotFoundException for an
        /// unmapped DataType.
        /// </summary>
        public static string CreateColumnDescription(MsiDataColumn column)
        {
            string columnDescription = column.ColumnName + ": ";
            columnDescription += TypeLookup[column.DataType];

            if (column.Size > 0)
            {
                columnDescription += "[" + column.Size.ToString() + "]";
            }
            else
            {
                columnDescription += "[" + Infinity + "]";
            }

            if (column.IsPrimaryKey)
            {
                columnDescription += Comma + Space + Key;
            }
            if (column.IsRequired)
            {
                columnDescription += Comma + Space + Required;
            }
            if (column.IsLocalizable)
            {
                columnDescription += Comma + Space + Localizable;
            }
            if (column.IsTemporary)
            {
                columnDescription += Comma + Space + Temporary;
            }

            return columnDescription;
        }
    }
}
