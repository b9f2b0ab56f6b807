/*
 * Builds the text of an MsiDataRowIndex from an ordered list of column names and a parallel list
 * of values. Pairs come from one column and value, from each pair of a foreign key read out of a
 * row, or from a primary key's text. Add appends more pairs in order. Build writes all names and
 * then all values, each with its length in front.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelraTix.Commons;
using Microsoft.Deployment.Compression;

namespace SelraTix.Database
{
    public class MsiDataRowIndexBuilder
    {
        private IList<String> columns;
        private IList<String> values;

        public MsiDataRowIndexBuilder()
        {
            this.columns = new List<String>();
            this.values = new List<String>();
        }


        public MsiDataRowIndexBuilder(String column, object value)
            : this()
        {
            this.columns.Add(column);
            this.values.Add(value.SafeToString());
        }

        public MsiDataRowIndexBuilder(MsiForeignKey foreignKey, MsiDataRow row)
            : this()
        {
            // Pairs are taken in the key's order, and each value is read from the row under the
            // same column name, so the pair order shapes the built text.
            foreach (MsiForeignKeyPair foreignKeyPair in foreignKey.ForeignKeyPairs)
            {
                this.columns.Add(foreignKeyPair.Column.ColumnName);
                this.values.Add(row[foreignKeyPair.Column.ColumnName].ValueAsString());
            }

            this.columns = columns.AsReadOnly();
            this.values = values.AsReadOnly();
        }

        public MsiDataRowIndexBuilder(MsiDataRowPrimaryKey key)
            : this()
        {
            // The key's text fills both column and value.
            this.columns.Add(key.ToString());
            this.values.Add(key.ToString());

            this.columns = columns.AsReadOnly();
            this.values = values.AsReadOnly();
        }

        /// <summary>
        /// Appends without checking for duplicates and returns the builder so calls can be chained.
        /// </summary>
        public MsiDataRowIndexBuilder Add(String column, object value)
        {
            this.columns.Add(column);
            this.values.Add(value.SafeToString());
            return this;
        }

        public MsiDataRowIndex Build()
        {
            // Joins every column name, then every value, each prefixed with its length: columns A, B with
            // values 1, 2 give "1:A1:B1:11:2".
            return new MsiDataRowIndex(JoinWithLengths(columns) + JoinWithLengths(values));
        }

        private static String JoinWithLengths(IEnumerable<String> parts)
        {
            // A null part is written as "-1:", which keeps it apart from an empty part, written as
            // "0:".
            return string.Concat(parts.Select(p => (p == null ? -1 : p.Length) + ":" + p));
        }
    }
}
