/*
 * Shared helpers for editing PowerShell deployment scripts held as fragment trees or raw text.
 * They recognise install-phase marker comments, search fragment trees and text for lines, and read
 * a command's '-Name value' arguments by tokenizing it with the PowerShell parser. They also
 * convert text to and from PowerShell quoted-string escapes, add or strip enclosing quotes,
 * compute indentation and trim blank lines. The escape tables are ordered dictionaries, so
 * replacements run in a fixed sequence.
 */
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Management.Automation.Language;
using System.Text.RegularExpressions;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit;

public static class ScriptUtils
{
    /// <summary>
    /// These are prefixes, not whole lines: a trimmed line matches when it starts with any entry,
    /// so '##*===' covers a banner of any length. Because this is a set, lookup order does not
    /// matter.
    /// </summary>
    public static readonly IReadOnlyCollection<string> InstallPhaseMarkerComments = new HashSet<string>(
        [
            "##*===", // ##*=============================================

            "##* PRE-INSTALLATION",
            "##* PRE-UNINSTALLATION",
            "##* PRE-REPAIR",
            "##* INSTALLATION",
            "##* UNINSTALLATION",
            "##* REPAIR",
            "##* POST-INSTALLATION",
            "##* POST-UNINSTALLATION",
            "##* POST-REPAIR",

            "##* MARK: PRE-INSTALLATION",
            "##* MARK: PRE-UNINSTALLATION",
            "##* MARK: PRE-REPAIR",
            "##* MARK: INSTALLATION",
            "##* MARK: UNINSTALLATION",
            "##* MARK: REPAIR",
            "##* MARK: POST-INSTALLATION",
            "##* MARK: POST-UNINSTALLATION",
            "##* MARK: POST-REPAIR",

            "##===", // ##=================================

            "## MARK: Pre-Install",
            "## MARK: Pre-Uninstall",
            "## MARK: Pre-Repair",
            "## MARK: Install",
            "## MARK: Uninstall",
            "## MARK: Repair",
            "## MARK: Post-Install",
            "## MARK: Post-Uninstall",
            "## MARK: Post-Repair"
        ])
        .AsReadOnly();

    /// <summary>
    /// Depth-first search in child order that returns the first text fragment satisfying the
    /// predicate, together with its direct parent; the parent is null when fragmentToSearch itself
    /// matches.
    /// </summary>
    public static TextLineSearchMatch? FindTextLine(
        Func<string, bool> predicate,
        ITextFragment fragmentToSearch,
        CompositeTextFragment? parent = null)
    {
        if (fragmentToSearch is TextFragment textFragment && predicate(textFragment.Text))
        {
            return new TextLineSearchMatch
            {
                CompositeOwner = parent,
                TextLine = textFragment
            };
        }

        if (fragmentToSearch is CompositeTextFragment compositeFragment)
        {
            foreach (var innerFragment in compositeFragment.Children)
            {
                var foundMatch = FindTextLine(predicate, innerFragment, compositeFragment);
                if (foundMatch is not null)
                {
                    return foundMatch;
                }
            }
        }

        return null;
    }

    public static List<string> ReadLines(string text)
    {
        var lines = new List<string>();
        using var reader = new StringReader(text);
        while ((reader.ReadLine() is { } line))
        {
            lines.Add(line);
        }

        return lines;
    }

    /// <summary>
    /// Matching is case-sensitive, so '## MARK: install' is not a marker.
    /// </summary>
    public static bool IsInstallPhaseMarkerComment(string line)
    {
        if (line.IsEmpty())
        {
            return false;
        }

        var lineText = line.Trim();
        foreach (var comment in InstallPhaseMarkerComments)
        {
            if (lineText.StartsWith(comment))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Span form of the same check, with no string allocated for the trimmed line.
    /// </summary>
    public static bool IsInstallPhaseMarkerComment(ReadOnlySpan<char> line)
    {
        if (line.Length == 0)
        {
            return false;
        }

        var lineSpan = line.Trim();
        foreach (var comment in InstallPhaseMarkerComments)
        {
            if (lineSpan.StartsWith(comment.AsSpan()))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first line satisfying the predicate, without its line break, or null.
    /// </summary>
    public static string? FindLine(Func<string, bool> predicate, string textToSearch)
    {
        using var reader = new StringReader(textToSearch);
        while (reader.ReadLine() is { } line)
        {
            if (predicate(line))
            {
                return line;
            }
        }

        return null;
    }

    /// <summary>
    /// Argument names include the leading dash and are matched case-sensitively, as keys of the map
    /// below.
    /// </summary>
    public static bool HasArg(string textWithArgs, string argName)
    {
        var dict = MapArgValues(textWithArgs);
        return dict.ContainsKey(argName);
    }

    /// <summary>
    /// A switch with no value maps to an empty string, so null means the argument is absent.
    /// </summary>
    public static string? FindArgValue(string textWithArgs, string argName)
    {
        var dict = MapArgValues(textWithArgs);
        if (!dict.TryGetValue(argName, out var value))
        {
            return null;
        }

        return value;
    }

    /// <summary>
    /// Replacements run in table order. The backtick is doubled first, so the backticks added for
    /// newline, return and tab are not doubled again. A tab followed by a double quote becomes '`t'
    /// and two double quotes. Any other quote type returns the text unchanged.
    /// </summary>
    public static string? EscapeString(this string? text, string? quoteType = null)
    {
        if (text.IsEmpty())
        {
            return text;
        }

        switch (quoteType)
        {
            case "'":
            {
                SingleQuoteStringEscapeSequence
                    .ForEach(ch => text = text!.Replace(ch.Key, ch.Value));
                break;
            }
            case "\"":
            {
                DoubleQuoteStringEscapeSequence
                    .ForEach(ch => text = text?.Replace(ch.Key, ch.Value));
                break;
            }
        }

        return text;
    }

    /// <summary>
    /// Reverses the escapes. For double quotes the fixed sequences go first, then any remaining
    /// backtick followed by one character loses the backtick, so '``' becomes '`' and '`$' becomes
    /// '$'. Single quotes only collapse two single quotes into one.
    /// </summary>
    public static string UnEscapeString(this string? text, string quoteType)
    {
        if (text.IsEmpty())
        {
            return text!;
        }

        switch (quoteType)
        {
            case "'":
            {
                SingleQuoteStringEscapeSequence
                    .ForEach(ch => text = text!.Replace(ch.Value!, ch.Key));
                break;
            }
            case "\"":
            {
                DoubleQuoteStringUnEscapeSequence
                    .ForEach(ch =>
                    {
                        if (ch.Key == "regex")
                        {
                            // Distinct avoids replacing the same pair twice, since each Replace
                            // covers all its occurrences at once.
                            var uniqueHits = Regex.Matches(text!, ch.Value!)
                                .Cast<Match>()
                                .Select(match => match.Value)
                                .Distinct();

                            foreach (var hit in uniqueHits)
                            {
                                text = text!.Replace(hit, hit[1..]);
                            }
                        }
                        else
                        {
                            text = text!.Replace(ch.Key, ch.Value);
                        }
                    });
                break;
            }
        }

        return text!;
    }

    /// <summary>
    /// Empty or null strings are returned without quotes.
    /// </summary>
    public static string? EncloseString(string? str, string quotes)
    {
        if (str.IsEmpty())
        {
            return str;
        }

        return quotes + str + quotes;
    }

    /// <summary>
    /// The leading and trailing quote checks are independent, so the two quotes need not match or
    /// both be present.
    /// </summary>
    public static string? UnEncloseString(string? str)
    {
        if (str.IsEmpty())
        {
            return str;
        }

        if (str!.StartsWith("'") || str.StartsWith("\""))
        {
            str = str.RemoveFirst();
        }

        if (str.EndsWith("'") || str.EndsWith("\""))
        {
            str = str.RemoveLast();
        }

        return str;
    }

    /// <summary>
    /// Four spaces per level: level 2 gives eight spaces and level 0 an empty string; a negative
    /// level makes Enumerable.Repeat throw.
    /// </summary>
    public static string CalculatePadding(int level)
    {
        return string.Concat(Enumerable.Repeat("    ", level));
    }

    /// <summary>
    /// Removes the consecutive blank text fragments starting at startingFromIndex and stops at the
    /// first non-blank or composite fragment; an index at or past the end removes nothing.
    /// </summary>
    public static void CleanupEmptyLeadingLines(CompositeTextFragment compositeTextFragment, int startingFromIndex)
    {
        var emptyLines = 0;
        for (var i = startingFromIndex; i < compositeTextFragment.Children.Count; i++)
        {
            var fragment = compositeTextFragment.Children[i];
            if (fragment is not TextFragment || !string.IsNullOrWhiteSpace(fragment.Text))
            {
                break;
            }

            emptyLines++;
        }

        if (emptyLines > 0)
        {
            compositeTextFragment.Children.RemoveRange(startingFromIndex, emptyLines);
        }
    }

    /// <summary>
    /// Each parameter's value is the raw text from the end of its token to the start of the next
    /// parameter, or to the end of input, trimmed. "Cmd -Path 'a b' -Wait" maps -Path to 'a b' with
    /// its quotes and -Wait to an empty string. Text before the first parameter, such as the
    /// command name, is not stored, and a repeated parameter keeps its last value.
    /// </summary>
    private static IReadOnlyDictionary<string, string?> MapArgValues(string textWithArgs)
    {
        Parser.ParseInput(textWithArgs, out var tokens, out _);
        var dict = new Dictionary<string, string?>();
        var argKey = (string?)null;
        var argIndex = 0;

        foreach (var token in tokens)
        {
            if (token.Kind == TokenKind.Parameter || token.Kind == TokenKind.EndOfInput)
            {
                if (argKey is not null)
                {
                    var endingOffset = token.Kind == TokenKind.EndOfInput ?
                        textWithArgs.Length :
                        token.Extent.StartOffset;
                    dict[argKey] = textWithArgs[argIndex..endingOffset].Trim();
                }

                if (token.Kind == TokenKind.Parameter)
                {
                    argKey = "-" + ((ParameterToken)token).ParameterName;
                    argIndex = token.Extent.EndOffset;
                }
            }
        }

        return dict;
    }

    /// <summary>
    /// The backtick must come first, before the sequences that introduce backticks.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, string?> DoubleQuoteStringEscapeSequence =
        new ReadOnlyDictionary<string, string?>(
            new OrderedDictionary<string, string?>
            {
                ["`"] = "``",
                ["\n"] = "`n",
                ["\r"] = "`r",
                ["\t"] = "`t",
                ["\""] = "\"\""
            });

    /// <summary>
    /// The 'regex' entry is a marker that UnEscapeString applies as a pattern, and because it is
    /// last it runs after the fixed sequences.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, string?> DoubleQuoteStringUnEscapeSequence =
        new ReadOnlyDictionary<string, string?>(
            new OrderedDictionary<string, string?>
            {
                ["`n"] = "\n",
                ["`r"] = "\r",
                ["`t"] = "\t",
                ["`\""] = "\"",
                ["\"\""] = "\"",
                ["regex"] = @"`.{1}"
            });

    public static readonly IReadOnlyDictionary<string, string?> SingleQuoteStringEscapeSequence =
        new ReadOnlyDictionary<string, string?>(
            new OrderedDictionary<string, string?>
            {
                ["'"] = "''"
            });
}
