/*
 * Converts an IconSource to and from a single JSON string holding its path, with ",index" appended
 * when an index is set.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using SelraTix.Commons;

namespace SelraTix.Package.Serialization
{
    internal class IconSourceConverter : JsonConverter<IconSource>
    {
        public override IconSource Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            using (var jsonDocument = JsonDocument.ParseValue(ref reader))
            {
                var path = jsonDocument.RootElement.GetString();
                // A null or empty path reads as no icon at all rather than as an IconSource with
                // an empty path.
                if (path.IsEmpty())
                {
                    return null;
                }

                return IconSource.FromPath(path, true);
            }
        }

        public override void Write(Utf8JsonWriter writer, IconSource value, JsonSerializerOptions options)
        {
            var path = value.SourcePath;
            if (value.Index.HasValue)
            {
                // Example: SourcePath "app.exe" with Index 2 is written as "app.exe,2"; without an
                // index only "app.exe" is written.
                path += "," + value.Index;
            }

            writer.WriteStringValue(path);
        }
    }
}
