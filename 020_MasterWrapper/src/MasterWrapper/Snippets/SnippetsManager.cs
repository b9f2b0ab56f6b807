using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace MasterWrapper.Snippets;

/// <summary>
/// Reads and writes the PowerShell snippets in the VS Code snippet format ({ name: { prefix, body,
/// description } }): the built-in ones shipped beside the program (Snippets\snippets.json) and the
/// user's own (MwAppSettings.UserSnippetsFile).
/// </summary>
internal class SnippetsManager
{
    private static readonly JsonSerializerOptions SerializerOptions = new()
    {
        WriteIndented = true,
        Converters = { new SnippetConverter() },
    };

    private readonly MwAppSettings _settings;

    public SnippetsManager(MwAppSettings settings)
    {
        _settings = settings;
    }

    public static string AppSnippetsFile => Path.Combine(AppContext.BaseDirectory, "Snippets", "snippets.json");

    /// <summary>
    /// The snippets of one source, each with its name and source set; a missing file gives none.
    /// </summary>
    public List<Snippet> GetSnippets(SnippetSource source)
    {
        var file = source == SnippetSource.App ? AppSnippetsFile : _settings.UserSnippetsFile;
        return Read(file).Select(pair =>
        {
            pair.Value.Name = pair.Key;
            pair.Value.Source = source;
            return pair.Value;
        }).ToList();
    }

    /// <summary>
    /// Replaces the user's snippets with the given ones.
    /// </summary>
    public void SaveUserSnippets(IEnumerable<Snippet> snippets)
    {
        Write(_settings.UserSnippetsFile, snippets.ToDictionary(snippet => snippet.Name!, snippet => snippet));
    }

    /// <summary>
    /// All snippets as one JSON document for the editor; a user snippet replaces a built-in one of
    /// the same name. Null when there are none.
    /// </summary>
    public string? ReadJson()
    {
        var snippets = Read(AppSnippetsFile);
        foreach (var pair in Read(_settings.UserSnippetsFile))
        {
            snippets[pair.Key] = pair.Value;
        }

        return snippets.Count == 0 ? null : JsonSerializer.Serialize(snippets, SerializerOptions);
    }

    internal static Dictionary<string, Snippet> Read(string? file)
    {
        if (string.IsNullOrEmpty(file) || !File.Exists(file))
        {
            return [];
        }

        return JsonSerializer.Deserialize<Dictionary<string, Snippet>>(File.ReadAllText(file), SerializerOptions) ?? [];
    }

    internal static void Write(string file, Dictionary<string, Snippet> snippets)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        File.WriteAllText(file, JsonSerializer.Serialize(snippets, SerializerOptions));
    }
}
