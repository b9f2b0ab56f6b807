/*
 * Reads a JSON string into an EnumString subtype and writes such values back as strings. When the
 * text matches a known value of the type, ignoring case, the known value's spelling is kept. Text
 * that matches nothing is still accepted unchanged.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using SelraTix.Commons;

namespace SelraTix.Package.Serialization
{
    internal class EnumStringConverter<T> : JsonConverter<T>
        where T : EnumString
    {
        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            using (var jsonDocument = JsonDocument.ParseValue(ref reader))
            {
                var jsonRootElement = jsonDocument.RootElement;

                var stringValue = jsonRootElement.GetString();
                // A JSON null yields default(T), which is null because T is a class; a non-string
                // token makes GetString throw.
                if (stringValue == null)
                {
                    return default(T);
                }

                var type = typeof(T);
                // T must have an instance constructor taking one string, public or not; the value
                // is always built through it.
                var constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(string) }, null);

                // Example: the input "abc" with a known value "Abc" is rebuilt from "Abc"; the
                // input "zzz" with no match is passed to the constructor as "zzz".
                var value = EnumString.GetValues(type).FirstOrDefault(v => string.Equals(v.ToString(), stringValue, StringComparison.OrdinalIgnoreCase));
                if (value != null)
                {
                    stringValue = value.ToString();
                }

                return (T)constructor.Invoke(new object[] { stringValue });
            }
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            // A null value is written as a JSON null.
            writer.WriteStringValue(value?.ToString());
        }
    }
}
