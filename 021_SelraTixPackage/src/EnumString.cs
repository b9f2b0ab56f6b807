using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Serialization;

namespace SelraTix.Package
{
    /// <summary>
    /// A string-valued enumeration: each subclass declares its known values as public static
    /// readonly fields, and two instances are equal when they are of the same type and carry the
    /// same name (ordinal, case-sensitive). Unknown names can still be created, so a value read
    /// from JSON survives until validation reports it.
    /// </summary>
    public abstract class EnumString : IEquatable<EnumString>
    {
        private readonly string _name;

        protected EnumString(string name)
        {
            _name = name;
        }

        /// <summary>
        /// The known values of this value's type; subclasses may narrow the list.
        /// </summary>
        [JsonIgnore]
        public virtual IReadOnlyCollection<EnumString> Values => GetValues(GetType());

        /// <summary>
        /// The values declared as public static fields of the type, in declaration order.
        /// </summary>
        public static IReadOnlyCollection<EnumString> GetValues(Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                .Where(field => typeof(EnumString).IsAssignableFrom(field.FieldType))
                .Select(field => field.GetValue(null) as EnumString)
                .Where(value => value != null)
                .ToList()
                .AsReadOnly();
        }

        public static IReadOnlyCollection<EnumString> GetValues(EnumString enumString)
        {
            return enumString.Values;
        }

        public static List<T> GetValues<T>()
            where T : EnumString
        {
            return GetValues(typeof(T)).OfType<T>().ToList();
        }

        public bool Equals(EnumString? other)
        {
            return other is not null && other.GetType() == GetType() && string.Equals(_name, other._name, StringComparison.Ordinal);
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as EnumString);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(GetType(), _name);
        }

        public override string ToString()
        {
            return _name;
        }

        public static bool operator ==(EnumString? left, EnumString? right)
        {
            return left is null ? right is null : left.Equals(right);
        }

        public static bool operator !=(EnumString? left, EnumString? right)
        {
            return !(left == right);
        }
    }
}
