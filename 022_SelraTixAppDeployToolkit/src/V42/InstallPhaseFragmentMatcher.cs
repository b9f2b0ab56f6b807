/*
 * Finds a V42 phase by its line New-Variable -Name <qualifier> ... -Value and moves the body of
 * the block that follows into a new InstallPhaseCompositeFragment. The matched line must not be
 * commented out and must be directly followed by a code block. All children of that block except
 * its first and last move into the result, and the result then takes their place inside the block.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace SelraTix.AppDeployToolkit.V42
{
    internal class InstallPhaseFragmentMatcher : IInstallPhaseFragmentMatcher
    {
        private readonly Regex _startSectionMatcher;

        public InstallPhaseFragmentMatcher(string startSectionQualifier)
        {
            // The qualifier is regex-escaped and must be followed by whitespace, so "Install" does
            // not match "-Name Installer".
            _startSectionMatcher = new Regex(@"^\s*New-Variable\s+-Name\s+" + Regex.Escape(startSectionQualifier) +
                                             @"\s.*-Value\s*",
                RegexOptions.Compiled | RegexOptions.IgnoreCase);
        }

        public InstallPhaseCompositeFragment? Match(ITextFragment ps1File)
        {
            var match =
                ScriptUtils.FindTextLine(textLine => _startSectionMatcher.IsMatch(textLine), ps1File);

            // If the found line is commented out, null is returned.
            if (match?.CompositeOwner == null || match.TextLine.Text.TrimStart().StartsWith('#'))
            {
                return null;
            }

            var index = match.CompositeOwner.Children.IndexOf(match.TextLine) + 1;
            if (index > match.CompositeOwner.Children.Count - 1)
            {
                return null;
            }

            // The first and last children are kept as the block's boundaries, so a block with
            // fewer than two children is rejected.
            if (match.CompositeOwner.Children[index] is not CodeBlock codeBlock || codeBlock.Children.Count < 2)
            {
                return null;
            }

            var result = new InstallPhaseCompositeFragment(codeBlock.Depth);

            result.Children.AddRange(codeBlock.Children.Skip(1).SkipLast(1));

            // e.g. with five children, the middle three move into the result and the block becomes
            // first, result, last.
            codeBlock.Children.RemoveRange(1, codeBlock.Children.Count - 2);
            codeBlock.Children.Insert(1, result);

            return result;
        }
    }
}
