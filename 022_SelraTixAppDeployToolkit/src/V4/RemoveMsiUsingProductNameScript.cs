/*
 * Reads and rewrites an uninstall step that calls Uninstall-ADTApplication by product name. The
 * step can carry an optional name match type, error action, extra arguments and a $filterScript
 * block. The region constructor reads the command arguments, then recovers the filter text and
 * picks an editing mode. Simple mode is used when the text splits into "$_.Property op value"
 * conditions joined by -and; Advanced mode keeps the raw text. BuildFragmentContents writes a
 * comment line, then a $filterScript assignment built from the filter list or the raw text, then
 * the command, which passes $filterScript only when that assignment was written.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SelraTix.Commons;
namespace SelraTix.AppDeployToolkit.V4;
public class RemoveMsiUsingProductNameScript : SelraTix.AppDeployToolkit.RemoveMsiUsingProductNameScript, IRemoveMsiUsingProductNameScript
{
    /// <summary>
    /// Any of these operators, surrounded by spaces, forces Advanced mode because the simple form
    /// only joins conditions with -and.
    /// </summary>
    static readonly ImmutableHashSet<string> UnsupportedOperators = ["-or", "-not", "-band", "-bor", "-bnot", "-xor"];

    public enum RemoveMsiUsingProductNameFiltersEditingMode
    {
        Simple,
        Advanced,
    }

    public enum RemoveMsiUsingProductNameMatchType
    {
        Contains,
        Exact,
        Wildcard,
        Regex,
    }

    RemoveMsiUsingProductNameFiltersEditingMode _filtersEditMode;
    string? _filtersText;
    /// <summary>
    /// _filters is used for output only in Simple mode; _filtersText keeps the raw text and is used
    /// in Advanced mode.
    /// </summary>
    List<RemoveMsiUsingProductNameFilterScript> _filters;

    RemoveMsiUsingProductNameMatchType? _nameMatchType;

    public RemoveMsiUsingProductNameScript(int level) : base(level)
    {
        // A new step starts with an empty filter list, so in the default Simple mode no
        // $filterScript is written.
        Filters = [];
    }

    public RemoveMsiUsingProductNameScript(RegionFragment region) : base(region)
    {
        PsCommand command = new PsCommand(region, "Uninstall-ADTApplication");

        ProductName = UnEscapeParameter(command.GetArgumentValue("-Name"));
        Parameters = UnEscapeParameter(command.GetArgumentValue("-AdditionalArgumentList"));

        // Enum.TryParse here is case-sensitive; an unknown value leaves NameMatchType null, so
        // -NameMatch is dropped when the step is rebuilt.
        if (command.HasArgument("-NameMatch")
            && Enum.TryParse(UnEscapeParameter(command.GetArgumentValue("-NameMatch")), out RemoveMsiUsingProductNameMatchType matchType))
        {
            NameMatchType = matchType;
        }
        if (command.HasArgument("-ErrorAction"))
        {
            var rawErrorAction = UnEscapeParameter(command.GetArgumentValue("-ErrorAction"));
            ContinueOnError = "SilentlyContinue".Equals(rawErrorAction, StringComparison.OrdinalIgnoreCase);
        }

        _filters = [];
        _filtersText = ReadFiltersScript(region);

        // No filter assignment in the region means Simple mode with an empty list.
        if (_filtersText.IsEmpty())
        {
            _filtersEditMode = RemoveMsiUsingProductNameFiltersEditingMode.Simple;
            return;
        }

        // Check if current script contains advanced script block
        if (UnsupportedOperators.Any(op => _filtersText.Contains($" {op} ", StringComparison.OrdinalIgnoreCase)))
        {
            // Keep it a global filter script
            _filtersEditMode = RemoveMsiUsingProductNameFiltersEditingMode.Advanced;
            return;
        }        

        // Scan for filters in simple form
        foreach (string filterScript in Regex.Split(_filtersText.Trim().TrimStart('{').TrimEnd('}'), " -and ", RegexOptions.IgnoreCase))
        {
            // Each operator is tried on each condition, and only a split into exactly two parts
            // counts; a condition that matches no operator adds nothing.
            foreach ((var filterMatchType, var op) in RemoveMsiUsingProductNameFilterScript.MatchTypeAsPowerShellOperator)
            {
                var filterFragments = Regex.Split(filterScript, op, RegexOptions.IgnoreCase);
                if (filterFragments.Length != 2)
                    continue;

                // Property text is the left part with its leading "$_." removed and trailing
                // spaces trimmed.
                var filterProperty = ReadFilterPropertyName(filterFragments);
                if (filterProperty is null)
                {
                    // Unknown property: keep the whole script as raw text
                    _filters.Clear();
                    _filtersEditMode = RemoveMsiUsingProductNameFiltersEditingMode.Advanced;
                    return;
                }

                _filters.Add(new RemoveMsiUsingProductNameFilterScript()
                {
                    Property = filterProperty,
                    MatchType = filterMatchType,
                    Value = ReadFilterValue(filterFragments),
                });
            }
        }

        // Any filters in simple form found to edit in Simple mode?
        if (_filters.IsNotEmpty())
        {
            _filtersEditMode = RemoveMsiUsingProductNameFiltersEditingMode.Simple;
        }
        else
        {
            _filtersEditMode = RemoveMsiUsingProductNameFiltersEditingMode.Advanced;
        }
    }

    public RemoveMsiUsingProductNameFiltersEditingMode FiltersEditMode { get => _filtersEditMode; set => _filtersEditMode = value; }

    public string? FiltersText { get => _filtersText; set => _filtersText = value; }

    public List<RemoveMsiUsingProductNameFilterScript> Filters { get => _filters; set => _filters = value; }

    public RemoveMsiUsingProductNameMatchType? NameMatchType { get => _nameMatchType; set => _nameMatchType = value; }

    protected override void BuildFragmentContents()
    {
        Fragment.Children.Add(new TextFragment(LeftPadding + "#ProductName: " + ProductName));
        Fragment.Children.Add(TextFragment.NewLine);

        string? filtersScript;
        switch (_filtersEditMode)
        {
            case RemoveMsiUsingProductNameFiltersEditingMode.Simple :
                if (_filters.Count == 0)
                {
                    filtersScript = null;
                }
                else
                {
                    StringBuilder builder = new StringBuilder();
                    builder.Append("{ ");
                    for (int i = 0; i < _filters.Count; i++)
                    {
                        RemoveMsiUsingProductNameFilterScript filter = _filters[i];
                        // Is64BitApplication values such as $true are written bare; the others are
                        // quoted and escaped. Example: DisplayName with Like and "A*" gives
                        // $_.DisplayName -like "A*", and several filters are joined by " -and "
                        // inside "{ " and " }".
                        string wrappedValue = filter.Property == RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterProperty.Is64BitApplication
                            ? filter.Value!
                            : "\"" + ScriptUtils.EscapeString(filter.Value!, "\"") + "\"";
                        builder.Append($"$_.{filter.Property} {RemoveMsiUsingProductNameFilterScript.MatchTypeAsPowerShellOperator[filter.MatchType!.Value]} {wrappedValue}");
                        if (i < _filters.Count-1)
                            builder.Append(" -and ");
                    }
                    builder.Append(" }");
                    filtersScript = builder.ToString();
                }
                break;

            // Any unlisted mode falls through to Advanced and writes the raw text, trimmed.
            default:
            case RemoveMsiUsingProductNameFiltersEditingMode.Advanced:
                filtersScript = _filtersText?.Trim();
                break;
        }

        if (filtersScript.IsNotEmpty())
        {
            // Every later line of a multi-line raw script is indented to this step's padding; only
            // Environment.NewLine breaks are handled.
            filtersScript = filtersScript.Replace(Environment.NewLine, Environment.NewLine + LeftPadding);
            Fragment.Children.Add(new TextFragment(LeftPadding + "$filterScript = " + filtersScript));
            Fragment.Children.Add(TextFragment.NewLine);
        }

        PsCommand command = new PsCommand(Fragment, "Uninstall-ADTApplication");
        command.AddCommandLast(true);
        command.AddCommandArgument("-Name", "\"" + ScriptUtils.EscapeString(ProductName, "\"") + "\"");

        if (NameMatchType.HasValue)
        {
            // The flag and the quoted enum name are written together as the argument name, with an
            // empty value.
            command.AddCommandArgument($"-NameMatch {'\'' + NameMatchType.Value.ToString() + '\''}", "");
        }
        if (ContinueOnError)
        {
            command.AddCommandArgument("-ErrorAction SilentlyContinue", "");
        }
        if (Parameters.IsNotEmpty())
        {
            command.AddCommandArgument("-AdditionalArgumentList", "\"" + ScriptUtils.EscapeString(Parameters, "\"") + "\"");
        }
        if (filtersScript.IsNotEmpty())
        {
            command.AddCommandArgument("-FilterScript", "$filterScript");
        }
    }

    /// <summary>
    /// Collects lines from the first line starting with "$filterScript" up to the
    /// Uninstall-ADTApplication line, the region's last child, or the owner's last child, whichever
    /// comes first. It strips the region's padding from each line and then drops the assignment
    /// prefix. Example: $filterScript = { $_.Publisher -eq "A" } returns { $_.Publisher -eq "A" }.
    /// </summary>
    static string? ReadFiltersScript(RegionFragment region)
    {
        TextLineSearchMatch? match = ScriptUtils.FindTextLine(line => line.TrimStart().StartsWith("$filterScript"), region);
        if (match is null)
        {
            return null;
        }

        // Match start of filter script assignment
        int startIndex = match.CompositeOwner.Children.IndexOf(match.TextLine);

        // Build resulting script from the $filterScript assignment up to the uninstall command,
        // without crossing the end of the region.
        StringBuilder builder = new StringBuilder();
        // Reaching the region's last child stops the scan, so lines after the region are never
        // read.
        ITextFragment endDetectionSentinel = region.Children.Last();
        for (int i = startIndex; i < match.CompositeOwner.Children.Count-1; i++)
        {
            ITextFragment textFragment = match.CompositeOwner.Children[i];
            if (ReferenceEquals(textFragment, endDetectionSentinel))
            {
                break;
            }

            var textLine = textFragment.Text;
            if (textLine.IsNotEmpty()
                && textLine.Trim().StartsWith("Uninstall-ADTApplication"))
            {
                break;
            }

            // Padding is removed only when a line starts with it, so lines indented less are kept
            // as they are.
            string padding = ScriptUtils.CalculatePadding(region.Depth);
            if (textLine.StartsWith(padding))
            {
                textLine = textLine.Substring(padding.Length);
            }

            builder.AppendLine(textLine);
        }

        // TrimStart with the character set removes any leading run of spaces and '=' left after
        // the variable name.
        return builder.ToString()
            .Trim()
            .Substring("$filterScript".Length).TrimStart(" = ".ToCharArray());
    }

    static RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterProperty? ReadFilterPropertyName(string[] values)
    {
        if (values.Length == 0)
        {
            return null;
        }        

        string? value = values[0];
        if (value.IsEmpty())
        {
            return null;
        }            

        // TrimStart with the set "$_. " strips any leading mix of those characters. The parse then
        // passes ignoreCase false, so "displayname" is rejected.
        value = value.TrimStart("$_. ".ToCharArray()).TrimEnd();

        if (!Enum.TryParse(value, false, out RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterProperty filterProperty))
        {
            return null;
        }

        return filterProperty;
    }

    /// <summary>
    /// The right side of the operator is trimmed and then passed through UnEscapeParameter, the
    /// same routine used for command arguments.
    /// </summary>
    static string? ReadFilterValue(string[] values)
    {
        if (values.Length <= 1)
        {
            return null;
        }            

        string? value = values[1];
        if (value.IsEmpty())
        {
            return null;
        }            

        value = value.Trim();
        value = UnEscapeParameter(value);

        return value;
    }
}
