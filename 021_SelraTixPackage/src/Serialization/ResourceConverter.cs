/*
 * Converts a Resource to and from a bare JSON string holding its source path, reading the file's
 * bytes when deserializing.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using SelraTix.Commons;

namespace SelraTix.Package.Serialization;
internal class ResourceConverter : JsonConverter<Resource>
{
    public override Resource Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var result=new Resource();
        // GetString throws unless the value is a JSON string or null, so an object or number here
        // fails the read.
        using(var jsonDoc=JsonDocument.ParseValue(ref reader))
        {
            result.SourcePath=jsonDoc.RootElement.GetString()!;
        }
        // A missing file leaves Bytes unset rather than failing the read.
        if (result.SourcePath.IsNotEmpty() && File.Exists(result.SourcePath))
        {
            result.Bytes=File.ReadAllBytes(result.SourcePath);
        }
        return result;
    }
    public override void Write(Utf8JsonWriter writer, Resource value, JsonSerializerOptions options)
    {
        // Only the path is written; Bytes never reach the JSON.
        writer.WriteStringValue(value.SourcePath);
    }
}
