using System;

namespace SelraTix.Database
{
    /// <summary>
    /// Lookup key of a row in a table's foreign key index: the column names followed by the values,
    /// as built by MsiDataRowIndexBuilder. Compared ordinally.
    /// </summary>
    public class MsiDataRowIndex : IEquatable<MsiDataRowIndex>
    {
        private readonly string _index;

        public MsiDataRowIndex(string index)
        {
            _index = index ?? string.Empty;
        }

        public static MsiDataRowIndexBuilder Create()
        {
            return new MsiDataRowIndexBuilder();
        }

        public bool Equals(MsiDataRowIndex other)
        {
            return other != null && string.Equals(_index, other._index, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MsiDataRowIndex);
        }

        public override int GetHashCode()
        {
            return StringComparer.Ordinal.GetHashCode(_index);
        }

        public override string ToString()
        {
            return _index;
        }

        /// <summary>
        /// FindRowsQuery names the builder as nested in this class; it is the builder of
        /// MsiDataRowIndexBuilder.cs.
        /// </summary>
        public class MsiDataRowIndexBuilder : global::SelraTix.Database.MsiDataRowIndexBuilder
        {
        }
    }
}
