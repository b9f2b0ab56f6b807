/*
 * Finds the lines of one install phase, from the `[string]$installPhase = '<name>'` assignment up
 * to the next installPhase assignment. It moves those lines into a new composite fragment that
 * takes their place in the owner's child list. Match therefore changes the tree it searches.
 */
using System.Text.RegularExpressions;

namespace SelraTix.AppDeployToolkit.V3;

internal partial class InstallPhaseFragmentMatcher : IInstallPhaseFragmentMatcher
{
    private readonly Regex _startSectionMatcher;
    private readonly Regex _endSectionMatcher;

    public InstallPhaseFragmentMatcher(string startSectionQualifier)
    {
        // startSectionQualifier is inserted without escaping, so any regex metacharacters in it
        // would act as pattern syntax.
        _startSectionMatcher = new Regex($@"\[string\]\$installPhase\s*=\s*'{startSectionQualifier}'",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);
        _endSectionMatcher = EndSectionMatcherFactory();
    }

    public InstallPhaseCompositeFragment? Match(ITextFragment ps1File)
    {
        TextLineSearchMatch? startSectionMatch = ScriptUtils.FindTextLine(textLine => _startSectionMatcher.IsMatch(textLine),
            ps1File, null);

        // Returns null when no line matches, when the matching line has no composite owner, or
        // when that line is commented out with #.
        if (startSectionMatch?.CompositeOwner == null || startSectionMatch.TextLine.Text.TrimStart().StartsWith('#'))
        {
            return null;
        }

        var startPos = startSectionMatch.CompositeOwner.Children.IndexOf(startSectionMatch.TextLine) + 1;
        var tempFragment = new InstallPhaseCompositeFragment(startSectionMatch.CompositeOwner.Depth, true);
        // The end search runs over a temporary list that holds only the siblings after the start
        // line. The start line also matches the end pattern, so leaving it out stops it from being
        // found.
        tempFragment.Children.AddRange(startSectionMatch.CompositeOwner.Children.Skip(startPos));

        var endSectionMatch = ScriptUtils.FindTextLine(textLine => _endSectionMatcher.IsMatch(textLine),
            tempFragment, null);
        int endPos;

        if (endSectionMatch != null && !endSectionMatch.TextLine.Text.TrimStart().StartsWith('#'))
        {
            // This is an index back in the real owner's list; the end line itself stays outside
            // the new fragment.
            endPos = startSectionMatch.CompositeOwner.Children.IndexOf(endSectionMatch.TextLine);
        }
        else
        {
            // Without a usable end marker, the section runs up to the last child, which the count
            // below leaves out. Example: with 10 children and the start line at index 2, startPos
            // is 3, endPos is 9 and count is 6. Children 3 to 8 move and child 9 stays.
            endPos = startSectionMatch.CompositeOwner.Children.Count - 1;
        }

        if (startPos == -1 || endPos == -1 || startPos > endPos)
        {
            return null;
        }

        var count = endPos - startPos;
        var fragment = new InstallPhaseCompositeFragment(startSectionMatch.CompositeOwner.Depth, true);
        fragment.Children.AddRange(startSectionMatch.CompositeOwner.Children.GetRange(startPos, count));
        // After the removal, the new fragment is inserted at startPos, so the start line is
        // followed directly by the phase fragment.
        startSectionMatch.CompositeOwner.Children.RemoveRange(startPos, count);
        startSectionMatch.CompositeOwner.Children.Insert(startPos, fragment);

        return fragment;
    }

    [GeneratedRegex("\\[string\\]\\$installPhase\\s*=\\s*", RegexOptions.Compiled | RegexOptions.IgnoreCase, "en-US")]
    private static partial Regex EndSectionMatcherFactory();
}
