/*
 * String converter that resolves path strings read from JSON to absolute paths and writes strings
 * back unchanged.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SelraTix.Package.Serialization
{
    public class PathConverter : JsonConverter<string>
    {
        public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var path = reader.GetString();

            if (path == null)
            {
                return null;
            }

            try
            {
                // A relative path resolves against the current working directory; for example,
                // "out" under C:\work becomes C:\work\out.
                return Path.GetFullPath(path);
            }
            catch
            {
                // Any exception from GetFullPath, such as one for invalid characters, keeps the
                // original text instead of failing deserialization.
                return path;
            }
        }

        public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value);
        }
    }
}
