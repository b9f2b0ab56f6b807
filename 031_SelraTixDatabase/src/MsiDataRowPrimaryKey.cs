using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Database
{
    /// <summary>
    /// The values of a row's primary key columns as text, in key column order. Two keys are equal
    /// when all values match ordinally, as Windows Installer compares keys; a null value counts as
    /// an empty one.
    /// </summary>
    public class MsiDataRowPrimaryKey : IEquatable<MsiDataRowPrimaryKey>
    {
        private readonly IReadOnlyList<string> _values;

        public MsiDataRowPrimaryKey(IEnumerable<string> values)
        {
            _values = values.Select(x => x ?? string.Empty).ToList().AsReadOnly();
        }

        public MsiDataRowPrimaryKey(params string[] values)
            : this((IEnumerable<string>)values)
        {
        }

        public IReadOnlyList<string> Values => _values;

        public bool Equals(MsiDataRowPrimaryKey other)
        {
            return other != null && _values.SequenceEqual(other._values, StringComparer.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MsiDataRowPrimaryKey);
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();
            foreach (var value in _values)
            {
                hash.Add(value, StringComparer.Ordinal);
            }

            return hash.ToHashCode();
        }

        /// <summary>
        /// Key values joined with ".", e.g. "Feature1.Component1".
        /// </summary>
        public override string ToString()
        {
            return string.Join(".", _values);
        }
    }
}
