using System.Text.RegularExpressions;

namespace MasterWrapper.UI.PsadtDocs;

/// <summary>
/// Wraps one of the examples of a PSAppDeployToolkit function.
/// </summary>
internal partial class PsadtExampleItem
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PsadtExampleItem"/> class.
    /// </summary>
    /// <param name="number">The number of the example.</param>
    /// <param name="example">The example, as it's written in the script.</param>
    public PsadtExampleItem(int number, string example)
    {
        // Trimming first lets the pattern's ^ and $ anchors sit on the code itself; the pattern
        // can always match, so the groups are never missing.
        var match = ExampleMatcher().Match(example.Trim());

        this.Caption = $"Example {number}";
        // Tabs become four spaces so the code indents the same way in every text control.
        this.Code = PromptMatcher().Replace(match.Groups["code"].Value, string.Empty).Replace("\t", "    ");
        // Without a blank line after the code, this group is unmatched and Remarks is the empty
        // string.
        this.Remarks = match.Groups["remarks"].Value.Trim();
    }

    /// <summary>
    /// Gets the title, e.g. "Example 2".
    /// </summary>
    public string Caption { get; }

    /// <summary>
    /// Gets the code of the example, without the PowerShell prompts which prefix its lines.
    /// </summary>
    public string Code { get; }

    /// <summary>
    /// Gets the empty string, or a second block which explains what the example does.
    /// </summary>
    public string Remarks { get; }

    /// <summary>
    /// Matches an optionally fenced command separated from its remarks by an empty line.
    /// </summary>
    [GeneratedRegex(@"^(?:```\w*\n(?<code>.*?)\n```|(?<code>.*?))(?:\n\s*\n(?<remarks>.*))?$", RegexOptions.Singleline)]
    private static partial Regex ExampleMatcher();

    /// <summary>
    /// Matches the PowerShell prompts, e.g. "PS C:\&gt;", which precede the lines of a command.
    /// </summary>
    [GeneratedRegex(@"^PS(?: [A-Za-z]:\\[^>\n]*)?>[ \t]*", RegexOptions.Multiline)]
    private static partial Regex PromptMatcher();
}
