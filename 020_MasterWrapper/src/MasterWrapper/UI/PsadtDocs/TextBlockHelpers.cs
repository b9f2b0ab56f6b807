/*
 * Renders lightweight markup into a TextBlock through an attached Text property: each change
 * clears the block's inlines and rebuilds them line by line, with line breaks between lines. On
 * each line a leading "*" or "-" marker becomes a bullet, backtick spans are shown in a monospace
 * font, and http or https URLs become hyperlinks after trailing punctuation is trimmed.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Media;

namespace MasterWrapper.UI.PsadtDocs;

public static partial class TextBlockHelpers
{
    private static readonly FontFamily CodeFontFamily = new("Cascadia Mono, Consolas");
    private const string BulletReplacement = "${indent}• ";
    private const string TrailingUrlPunctuation = ".,;:!?'\"";

    public static readonly DependencyProperty TextProperty =
        DependencyProperty.RegisterAttached("Text", typeof(string), typeof(TextBlockHelpers), new(null, OnTextChanged));

    public static string GetText(DependencyObject d) => (string)d.GetValue(TextProperty);

    public static void SetText(DependencyObject d, string value) => d.SetValue(TextProperty, value);

    [GeneratedRegex("`(?<code>[^`]+)`|(?<url>https?://[^\\s<>\"'`]+)", RegexOptions.IgnoreCase)]
    private static partial Regex InlineTokenMatcher();

    [GeneratedRegex("^(?<indent>\\s*)[*-]\\s+")]
    private static partial Regex ListItemMatcher();

    private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Attaching to any other element throws; null, empty or whitespace text leaves the block
        // with no inlines because the clear runs first.
        if (d is not TextBlock textBlock) throw new ArgumentException("Can be attached only to a TextBlock.");
        var inlines = textBlock.Inlines;
        inlines.Clear();

        if (e.NewValue is not string value || string.IsNullOrWhiteSpace(value)) return;

        var lines = value.Split('\n');
        for (var i = 0; i < lines.Length; i++)
        {
            if (i > 0)
            {
                inlines.Add(new LineBreak());
            }

            AddLine(inlines, lines[i]);
        }
    }

    private static void AddLine(InlineCollection inlines, string line)
    {
        // Keeps the captured indentation, so "  - item" becomes "  • item".
        line = ListItemMatcher().Replace(line, BulletReplacement, 1);

        var offset = 0;
        foreach (Match match in InlineTokenMatcher().Matches(line))
        {
            // Plain text between tokens goes into its own run.
            if (match.Index > offset)
            {
                inlines.Add(new Run { Text = line.Substring(offset, match.Index - offset) });
            }

            if (match.Groups["code"] is { Success: true } code)
            {
                inlines.Add(new Run { Text = code.Value, FontFamily = CodeFontFamily });
                offset = match.Index + match.Length;
                continue;
            }

            var url = TrimUrl(match.Value);
            if (Uri.TryCreate(url, UriKind.Absolute, out var navigateUri))
            {
                var hyperlink = new Hyperlink { NavigateUri = navigateUri };
                hyperlink.Inlines.Add(new Run { Text = url });
                inlines.Add(hyperlink);
            }
            else
            {
                // A URL that Uri rejects is still shown, as plain text.
                inlines.Add(new Run { Text = url });
            }

            // Advancing by the trimmed length rather than the match length leaves the stripped
            // punctuation for the next plain run.
            offset = match.Index + url.Length;
        }

        if (offset < line.Length)
        {
            inlines.Add(new Run { Text = line.Substring(offset) });
        }
    }

    private static string TrimUrl(string url)
    {
        var end = url.Length;
        while (end > 0)
        {
            var lastCharacter = url[end - 1];
            if (TrailingUrlPunctuation.Contains(lastCharacter))
            {
                --end;
                continue;
            }

            if (lastCharacter == ')' && url.Take(end).Count(x => x is ')') > url.Take(end).Count(x => x is '('))
            {
                --end;
                continue;
            }

            break;
        }

        return url.Substring(0, end);
    }
}
