using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace SelraTix.Package.Builder;

/// <summary>
/// A property names a JSON path from the package root, such as "$.version" or "$.msi.cabName".
/// Each "$.name" written in the package text is replaced by the value of the property of that
/// name, as raw text; then a property whose path exists in the package sets the value found
/// there, keeping its JSON type. Names match case-insensitively; unknown names stay as written.
/// </summary>
public partial class PropertyReferenceResolver : IPropertyReferenceResolver
{
    private static readonly JsonDocumentOptions DocumentOptions = new() { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

    [GeneratedRegex(@"\$(\.[A-Za-z_][A-Za-z0-9_]*)+")]
    private static partial Regex PropertyReferenceMatcher();

    public string ReplaceAllReferences(string packageText, IDictionary<string, string> properties)
    {
        if (properties == null || properties.Count == 0)
        {
            return packageText;
        }

        var values = new Dictionary<string, string>(properties, StringComparer.OrdinalIgnoreCase);
        packageText = PropertyReferenceMatcher().Replace(packageText, match => values.TryGetValue(match.Value, out string? value) ? value : match.Value);

        JsonNode? root = JsonNode.Parse(packageText, documentOptions: DocumentOptions);
        bool overridden = false;
        foreach ((string name, string value) in values)
        {
            (JsonObject? parent, string? key) = FindProperty(root, name);
            if (parent is null)
            {
                continue;
            }

            JsonNode? current = parent[key!];
            // A string or null takes the value as a string; numbers, booleans, objects and lists
            // take it as JSON text.
            parent[key!] = current is null || (current is JsonValue currentValue && currentValue.GetValueKind() == JsonValueKind.String)
                ? JsonValue.Create(value)
                : JsonNode.Parse(value);
            overridden = true;
        }

        return overridden ? root!.ToJsonString() : packageText;
    }

    /// <summary>
    /// The object holding the property at the path and the property's name as written there;
    /// (null, null) when the path does not lead to an existing property.
    /// </summary>
    private static (JsonObject?, string?) FindProperty(JsonNode? root, string path)
    {
        string[] names = path.Split('.');
        if (names[0] != "$")
        {
            return (null, null);
        }

        JsonNode? node = root;
        for (int i = 1; i < names.Length; i++)
        {
            if (node is not JsonObject jsonObject)
            {
                return (null, null);
            }

            string? key = jsonObject.Select(property => property.Key).FirstOrDefault(k => k.Equals(names[i], StringComparison.OrdinalIgnoreCase));
            if (key is null)
            {
                return (null, null);
            }

            if (i == names.Length - 1)
            {
                return (jsonObject, key);
            }

            node = jsonObject[key];
        }

        return (null, null);
    }
}
