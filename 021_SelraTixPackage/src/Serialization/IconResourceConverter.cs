/*
 * Maps IconResource to and from a bare JSON string holding its source path. Index is neither read
 * nor written, so it comes back as zero after a round trip.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SelraTix.Package.Serialization
{
    internal class IconResourceConverter : JsonConverter<IconResource>
    {
        public override IconResource Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            var iconResource = new IconResource();
            // ParseValue consumes the whole current value and leaves the reader past it. GetString
            // then returns null for a JSON null and throws for any non-string token.
            using var document = JsonDocument.ParseValue(ref reader);
            iconResource.SourcePath = document.RootElement.GetString();
            return iconResource;
        }

        public override void Write(Utf8JsonWriter writer, IconResource value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.SourcePath);
        }
    }
}
