/*
 * Finds one install sub-phase inside a parsed PowerShell deployment script and wraps it in place
 * in the script tree. Match first finds the "function <phase>-ADTDeployment" line. Within that
 * line's owning composite it then finds the "$adtSession.InstallPhase = ..." line that opens the
 * sub-phase. The siblings after it, up to the next InstallPhase assignment, are moved into a new
 * InstallPhaseCompositeFragment, and that fragment is inserted at the same position. The returned
 * fragment is therefore part of the live tree, so later edits to it change the script. The three
 * regexes are built once per instance by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SelraTix.Commons;
namespace SelraTix.AppDeployToolkit.V4;
partial class InstallPhaseFragmentMatcher : IInstallPhaseFragmentMatcher
{
    readonly Regex _startSectionParentMatcher;
    readonly Regex _startSectionMatcher;
    readonly Regex _endSectionMatcher;

    /// <summary>
    /// When IsNotEmpty is false for startSectionQualifier, as with the null passed by the Install
    /// and Repair scripts, the start matcher looks for the plain "InstallPhase =
    /// $adtSession.DeploymentType" assignment.
    /// </summary>
    public InstallPhaseFragmentMatcher(string startSectionParentQualifier, string? startSectionQualifier)
    {
        _startSectionParentMatcher = ParentSectionMatcherFactory(startSectionParentQualifier);
        _startSectionMatcher = StartSectionMatcherFactory(startSectionQualifier);
        _endSectionMatcher = EndSectionMatcherFactory();
    }

    public InstallPhaseCompositeFragment? Match(ITextFragment ps1File)
    {
        // find parent-section starting with "function ${Install,Repair,Uninstall}-ADTDeployment" start match
        TextLineSearchMatch? parentSectionMatch = ScriptUtils.FindTextLine(textLine => _startSectionParentMatcher.IsMatch(textLine), ps1File);
        // Returns null when there is no parent function line or it has no composite owner, because
        // the sub-phase search is scoped to that owner.
        if (parentSectionMatch is not { CompositeOwner: not null })
            return null;

        // match the beginning of the parent section
        TextLineSearchMatch? sectionStartMatch = ScriptUtils.FindTextLine(textLine => _startSectionMatcher.IsMatch(textLine), parentSectionMatch.CompositeOwner);
        // A start line whose first non-space character is '#' is a commented-out assignment and
        // counts as no match.
        if (sectionStartMatch is not { CompositeOwner: not null } || sectionStartMatch.TextLine.Text.TrimStart().StartsWith('#'))
            return null;

        // Index of the first sibling after the start line, so the assignment line itself stays
        // outside the wrapped range.
        int matchIndex = sectionStartMatch.CompositeOwner.Children.IndexOf(sectionStartMatch.TextLine) + 1;

        // copy the remaining children into a composite fragment
        InstallPhaseCompositeFragment fragment = new InstallPhaseCompositeFragment(sectionStartMatch.CompositeOwner.Depth, addExtraNewLines: true);
        // This copy is only a search scope for the end marker: it holds just the following
        // siblings, so the start line cannot be found again as its own end.
        fragment.Children.AddRange(sectionStartMatch.CompositeOwner.Children.Skip(matchIndex));

        // The end pattern matches any InstallPhase assignment, so the next sub-phase's opening
        // line ends the current one.
        TextLineSearchMatch? sectionEndMatch = ScriptUtils.FindTextLine(textLine => _endSectionMatcher.IsMatch(textLine), fragment);

        int closingIndex;
        // A commented-out end line is ignored, and the range then runs to the end of the owner.
        if (sectionEndMatch is not null && !sectionEndMatch.TextLine.Text.TrimStart().StartsWith('#'))
        {
            // match found
            closingIndex = sectionStartMatch.CompositeOwner.Children.IndexOf(sectionEndMatch.TextLine);
        }
        else
        {
            // match not found (last sub-phase in section)
            closingIndex = sectionStartMatch.CompositeOwner.Children.Count - 1;
        }

        if (matchIndex == -1 || closingIndex == -1 || matchIndex > closingIndex)
            return null;

        // Example: the start line at index 4 gives matchIndex 5, and the next assignment at index
        // 12 gives rangeSize 7, so children 5 through 11 are moved.
        int rangeSize = closingIndex - matchIndex;

        InstallPhaseCompositeFragment detectedFragment = new InstallPhaseCompositeFragment(sectionStartMatch.CompositeOwner.Depth, addExtraNewLines: true);
        detectedFragment.Children.AddRange(sectionStartMatch.CompositeOwner.Children.GetRange(matchIndex, rangeSize));
        // Removing the range and then inserting at matchIndex replaces those children with the
        // single wrapper fragment, keeping their position in the script.
        sectionStartMatch.CompositeOwner.Children.RemoveRange(matchIndex, rangeSize);

        sectionStartMatch.CompositeOwner.Children.Insert(matchIndex, detectedFragment);

        return detectedFragment;
    }

    protected static Regex ParentSectionMatcherFactory(string phase)
    {
        // phase is placed into the pattern as written, and \s* also accepts "function" directly
        // followed by the name.
        return new Regex($@"function\s*{phase}-ADTDeployment", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    }

    protected static Regex StartSectionMatcherFactory(string? subPhase)
    {
        // Example: subPhase "Post" matches $adtSession.InstallPhase =
        // "Post-$($adtSession.DeploymentType)", in any letter case.
        return subPhase.IsNotEmpty()
            ? new Regex(@$"\$adtSession\.InstallPhase\s*=\s*""{subPhase}-\$\(\$adtSession\.DeploymentType\)""", RegexOptions.IgnoreCase | RegexOptions.Compiled)
            : StartSectionNoSubPhaseMatcherFactory();
    }

    /// <summary>
    /// Matches the main-phase assignment, which has no sub-phase prefix.
    /// </summary>
    [GeneratedRegex(@"\$adtSession\.InstallPhase\s*=\s*\$adtSession\.DeploymentType", RegexOptions.IgnoreCase)]
    private static partial Regex StartSectionNoSubPhaseMatcherFactory();

    /// <summary>
    /// Matches the left side of any InstallPhase assignment, whatever value follows.
    /// </summary>
    [GeneratedRegex(@"\$adtSession\.InstallPhase\s*=\s*", RegexOptions.IgnoreCase)]
    private static partial Regex EndSectionMatcherFactory();
}
