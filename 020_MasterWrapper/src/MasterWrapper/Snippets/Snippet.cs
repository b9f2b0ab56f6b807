/*
 * Maps snippet JSON objects, whose prefix, description and body fields may each be a single string
 * or an array of strings, onto a Snippet that holds them as string arrays. SnippetConverter reads
 * each object through a JsonDocument. On writing, it collapses a one-element array back to a plain
 * string and leaves out null or empty fields, so the compact form survives a round trip. Name and
 * Source are excluded from JSON.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MasterWrapper.Snippets;

internal class Snippet
{
    public string[]? Prefix { get; set; }
    public string[]? Description { get; set; }
    public string[]? Body { get; set; }

    [JsonIgnore]
    public string? Name { get; set; }

    [JsonIgnore]
    public SnippetSource? Source { get; set; }
}

internal class SnippetConverter : JsonConverter<Snippet>
{
    public override Snippet? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using JsonDocument doc = JsonDocument.ParseValue(ref reader);
        return new Snippet
        {
            Prefix = ReadStringOrArray(doc.RootElement, "prefix"),
            Description = ReadStringOrArray(doc.RootElement, "description"),
            Body = ReadStringOrArray(doc.RootElement, "body")
        };
    }

    public override void Write(Utf8JsonWriter writer, Snippet value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        WriteStringOrArray(writer, "prefix", value.Prefix);
        WriteStringOrArray(writer, "description", value.Description);
        WriteStringOrArray(writer, "body", value.Body);
        writer.WriteEndObject();
    }

    private static string[]? ReadStringOrArray(JsonElement jsonRootElement, string propertyName)
    {
        // A missing property yields null rather than an empty array, and Write then omits it
        // again.
        if (!jsonRootElement.TryGetProperty(propertyName, out var element))
        {
            return null;
        }
        if (element.ValueKind == JsonValueKind.Array)
        {
            return element.EnumerateArray().Select(element => element.GetString()!).ToArray();
        }

        // A non-array value is read as one string, so "prefix": "log" becomes ["log"].
        return [element.GetString()!];
    }

    private static void WriteStringOrArray(Utf8JsonWriter writer, string propertyName, string[]? values)
    {
        if (values == null || values.Length == 0)
        {
            return;
        }
        // One value is written as "prefix": "log" and two or more as an array, matching both forms
        // ReadStringOrArray accepts.
        if (values.Length == 1)
        {
            writer.WriteString(propertyName, values[0]);
        }
        else
        {
            writer.WriteStartArray(propertyName);
            foreach (var value in values)
            {
                writer.WriteStringValue(value);
            }
            writer.WriteEndArray();
        }
    }
}
