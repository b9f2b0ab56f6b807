/*
 * Converts a Registry entry to and from a JSON object with key, name, type and value strings. The
 * value text depends on the registry type. DWORD values become eight hex digits. QWORD and binary
 * values become comma-separated hex bytes. Multi-string and expandable-string values become
 * comma-separated UTF-16 bytes. Reading undoes each form after stripping line breaks, whitespace,
 * backslashes and, where needed, commas.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using SelraTix.Commons;

namespace SelraTix.Package.Serialization
{
    internal class RegistryConverter : JsonConverter<Registry>
    {
        public override Registry Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // The whole object is parsed before reading, so a property that is absent yields null
            // instead of an error.
            using (var jsonDocument = JsonDocument.ParseValue(ref reader))
            {
                return new Registry
                {
                    Key = ReadStringProperty(jsonDocument.RootElement, "key"),
                    Name = ReadStringProperty(jsonDocument.RootElement, "name"),
                    Type = ReadType(jsonDocument.RootElement),
                    Value = ReadValue(jsonDocument.RootElement)
                };
            }
        }

        public override void Write(Utf8JsonWriter writer, Registry value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();
            writer.WriteString("key", value.Key?.ToString());
            writer.WriteString("name", value.Name?.ToString());
            // A null Type is written as a JSON null, and ReadValue later treats it as a plain
            // string.
            writer.WriteString("type", value.Type?.ToString());
            WriteValue(writer, value);
            writer.WriteEndObject();
        }

        private string ReadStringProperty(JsonElement jsonRootElement, string propertyName)
        {
            if (jsonRootElement.TryGetProperty(propertyName, out var property))
            {
                // GetString returns null for a JSON null and throws for numbers, objects and other
                // non-string tokens.
                return property.GetString();
            }

            return null;
        }

        private RegistryType ReadType(JsonElement jsonRootElement)
        {
            // A type that is absent or null gives null, so the type's value is taken as a plain
            // string.
            if (jsonRootElement.TryGetProperty("type", out var property) && property.GetString() != null)
            {
                return new RegistryType(property.GetString());
            }

            return null;
        }

        private object ReadValue(JsonElement jsonRootElement)
        {
            if (jsonRootElement.TryGetProperty("value", out var property))
            {
                var type = ReadType(jsonRootElement);
                var stringValue = property.GetString();

                // String-typed and untyped values are returned as the raw text, with no decoding.
                if (type == null || type == RegistryType.String)
                {
                    return stringValue;
                }
                if (type == RegistryType.DWord)
                {
                    if (stringValue.IsEmpty())
                    {
                        return 0;
                    }

                    // Example: "0000001F" gives 31; hex parsing fills all 32 bits, so "FFFFFFFF"
                    // gives -1, which matches what WriteValue produces for -1. An empty value
                    // gives 0.
                    return int.Parse(stringValue, NumberStyles.HexNumber);
                }
                if (type == RegistryType.QWord)
                {
                    if (stringValue.IsEmpty())
                    {
                        return 0L;
                    }

                    // The text lists bytes from the lowest to the highest. Example:
                    // "01,00,00,00,00,00,00,00" is stripped to "0100000000000000" and parsed as
                    // 0x0100000000000000. On a little-endian machine its bytes are then read back
                    // reversed as "0000000000000001", giving 1.
                    var sanitized = stringValue.Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace(",", string.Empty).Replace("\\", string.Empty);
                    return BitConverter.IsLittleEndian
                        ? long.Parse(BitConverter.ToString(BitConverter.GetBytes(long.Parse(sanitized, NumberStyles.HexNumber))).Replace("-", string.Empty), NumberStyles.HexNumber)
                        : long.Parse(sanitized, NumberStyles.HexNumber);
                }
                if (type == RegistryType.Binary)
                {
                    if (stringValue.IsNotEmpty())
                    {
                        // Example: "0A,FF" gives the bytes {0x0A, 0xFF}; an empty binary value
                        // falls through to null, not to an empty array.
                        return stringValue.Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace("\\", string.Empty).Split(',').Select(hex => Convert.ToByte(hex, 16)).ToArray();
                    }
                }
                else if (type == RegistryType.MultiString)
                {
                    if (stringValue.IsNotEmpty())
                    {
                        // The hex digits are joined and passed through FromHexString. The last
                        // character is dropped, and the rest is split on NUL with empty pieces
                        // discarded, which undoes the terminators WriteValue appends.
                        return stringValue.Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace("\\", string.Empty).Replace(",", string.Empty).FromHexString().RemoveLast().Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                }
                else if (type == RegistryType.ExpandString)
                {
                    if (stringValue.IsNotEmpty())
                    {
                        // Handled like a multi-string, but neither trimmed nor split, so the
                        // result is one string.
                        return stringValue.Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace("\\", string.Empty).Replace(",", string.Empty).FromHexString();
                    }
                }
            }

            // Reached when the value property is absent, when a binary, multi-string or expandable
            // value is empty, or when the type is none of those handled above.
            return null;
        }

        private void WriteValue(Utf8JsonWriter writer, Registry value)
        {
            if (value.Value == null)
            {
                writer.WriteNull("value");
            }
            else if (value.Type == RegistryType.DWord)
            {
                // Value must be a boxed int; "X8" pads to eight digits, so 31 is written as
                // "0000001F" and -1 as "FFFFFFFF".
                writer.WriteString("value", ((int)value.Value).ToString("X8"));
            }
            else if (value.Type == RegistryType.QWord)
            {
                // Bytes are taken in machine order, so on a little-endian machine 1 is written as
                // "01,00,00,00,00,00,00,00", which ReadValue turns back into 1.
                var val = BitConverter.ToString(BitConverter.GetBytes((long)value.Value)).Replace("-", ",");
                writer.WriteString("value", val);
            }
            else if (value.Type == RegistryType.Binary)
            {
                // Example: {0x0A, 0xFF} is written as "0A,FF".
                var val = BitConverter.ToString((byte[])value.Value).Replace("-", ",");
                writer.WriteString("value", val);
            }
            else if (value.Type == RegistryType.MultiString)
            {
                var vals = ((string[])value.Value).ToList();
                // The extra element keeps the list from being empty, so Aggregate never throws.
                // Because each element gets a NUL appended, the list ends with a double
                // terminator. Example: ["a"] becomes "a\0" and "\0\0", written as
                // "61,00,00,00,00,00,00,00".
                vals.Add("\0");
                var hexValues = vals.Select(val =>
                {
                    val += "\0";
                    return BitConverter.ToString(Encoding.Unicode.GetBytes(val)).Replace("-", ",");
                }).Aggregate((v1, v2) => v1 + "," + v2);
                writer.WriteString("value", hexValues);
            }
            else if (value.Type == RegistryType.ExpandString)
            {
                var val = value.Value.ToString();
                // Encoding.Unicode is UTF-16 little-endian with no terminator added; for example,
                // "ab" is written as "61,00,62,00".
                var hex = BitConverter.ToString(Encoding.Unicode.GetBytes(val)).Replace("-", ",");
                writer.WriteString("value", hex);
            }
            else
            {
                // String-typed values, untyped values and any other type are written as their
                // plain ToString text.
                writer.WriteString("value", value.Value.ToString());
            }
        }
    }
}
