using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Language;
using SelraTix.AppDeployToolkit;

namespace MasterWrapper.UI.PsadtDocs;

internal partial class PsadtDocsWindowViewModel
{
    /// <summary>
    /// Parses the project's PSAppDeployToolkit.psm1 (for a project being upgraded, the one of the
    /// toolkit it is upgraded to) and returns its public functions, ordered by name, each with its
    /// comment-based help. The public functions are those the manifest's FunctionsToExport lists;
    /// without that list, those named like the toolkit's commands (Verb-ADTNoun). Only the syntax
    /// tree is read; no script runs.
    /// </summary>
    private static List<(FunctionDefinitionAst Function, CommentHelpInfo Help)> ReadFunctions(AppDeployToolkitProject project)
    {
        var toolkitDirectory = Path.Combine(project.IsUpgrade ? project.FilesAndFolders.DefaultToolkitDirectory : project.Path!, "PSAppDeployToolkit");
        var module = Parser.ParseFile(Path.Combine(toolkitDirectory, "PSAppDeployToolkit.psm1"), out _, out var errors);
        if (errors.Length > 0)
        {
            throw new ParseException(errors);
        }

        var exported = ReadExportedFunctions(Path.Combine(toolkitDirectory, "PSAppDeployToolkit.psd1"));
        return module
            .FindAll(static ast => ast is FunctionDefinitionAst, true)
            .Cast<FunctionDefinitionAst>()
            .Where(function => exported?.Contains(function.Name) ?? function.Name.Contains("-ADT", StringComparison.OrdinalIgnoreCase))
            .DistinctBy(function => function.Name, StringComparer.OrdinalIgnoreCase)
            .OrderBy(function => function.Name, StringComparer.OrdinalIgnoreCase)
            .Select(function => (function, function.GetHelpContent()))
            .ToList();
    }

    /// <summary>
    /// The FunctionsToExport entries of the module manifest; null when the manifest or the list is
    /// missing or not a list of names.
    /// </summary>
    private static HashSet<string>? ReadExportedFunctions(string manifestPath)
    {
        if (!File.Exists(manifestPath))
        {
            return null;
        }

        var manifest = Parser.ParseFile(manifestPath, out _, out _);
        var hashtable = manifest.Find(static ast => ast is HashtableAst, true) as HashtableAst;
        var entry = hashtable?.KeyValuePairs.FirstOrDefault(static pair =>
            pair.Item1 is StringConstantExpressionAst { Value: var key } && key.Equals("FunctionsToExport", StringComparison.OrdinalIgnoreCase));
        var names = entry?.Item2.FindAll(static ast => ast is StringConstantExpressionAst, true)
            .Cast<StringConstantExpressionAst>()
            .Select(static name => name.Value)
            .Where(static name => !name.Contains('*'))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        return names is { Count: > 0 } ? names : null;
    }
}
