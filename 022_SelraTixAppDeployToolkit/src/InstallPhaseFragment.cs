/*
 * Exposes a phase's body as plain script text. The getter drops marker comment lines, strips one
 * level of the phase's indentation, trims the text and ends it with a single newline. The setter
 * saves the marker lines, clears the phase, parses the new script into its own tree and indents
 * its leaves in place. It then adds the optional blank lines, the new fragments and the saved
 * markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit;

public abstract class InstallPhaseFragment : BaseInstallPhaseFragment, IInstallPhaseFragment
{
    public InstallPhaseFragment(ITextFragment ps1File, IInstallPhaseFragmentMatcher installPhaseFragmentMatcher)
        : base(ps1File, installPhaseFragmentMatcher)
    {
    }

    public string? Script
    {
        get
        {
            if (this.InstallPhaseFragment == null)
                return null;
            string script = this.InstallPhaseFragment.Text;
            // Empty text is returned as is, without a trailing newline.
            if (script.IsEmpty())
                return script;
            var stringBuilder = new StringBuilder();
            foreach (string line in ScriptUtils.ReadLines(script))
            {
                if (!ScriptUtils.IsInstallPhaseMarkerComment(line))
                {
                    if (line.IsNotEmpty() &&
                        this.LeftPadding.IsNotEmpty() &&
                        line.StartsWith(this.LeftPadding))
                    {
                        // Only an exact LeftPadding prefix is removed; with four-space padding,
                        // eight spaces then Foo becomes four spaces then Foo, and lines indented
                        // less stay unchanged.
                        stringBuilder.AppendLine(line.RemoveFirst(this.LeftPadding.Length));
                    }
                    else
                    {
                        stringBuilder.AppendLine(line);
                    }
                }
            }

            // Example: a newline, Foo and two newlines trims to Foo, then gets one trailing
            // newline.
            String contents = stringBuilder.ToString().Trim();
            if (contents.IsNotEmpty())
            {
                contents = new StringBuilder(contents).AppendLine().ToString();
            }

            return contents;
        }
        set
        {
            if (this.InstallPhaseFragment == null)
                return;
            // The phase text is read here, before the clear below, so the marker lines survive;
            // the query is run later to make new fragments.
            var comments = ScriptUtils.ReadLines(this.InstallPhaseFragment.Text)
                .Where(ScriptUtils.IsInstallPhaseMarkerComment)
                .Select(line => new TextFragment(line));

            this.InstallPhaseFragment.Children.Clear();
            // The rebuilt phase always starts with a newline.
            this.InstallPhaseFragment.Children.Add(TextFragment.NewLine);
            if (string.IsNullOrWhiteSpace(value))
            {
                if (this.InstallPhaseFragment.AddExtraNewLines)
                {
                    this.InstallPhaseFragment.Children.Add(TextFragment.NewLine);
                }

                foreach (ITextFragment fragment in comments)
                {
                    this.InstallPhaseFragment.Children.Add(fragment);
                    this.InstallPhaseFragment.Children.Add(TextFragment.NewLine);
                }
            }
            else
            {
                // The value is parsed into a separate tree whose leaves are reindented and then
                // moved into the phase.
                var rootFragment = Ps1FileFragmentBuilder.Default.Build(value.Trim());
                var stack = new Stack<CompositeTextFragment>();
                stack.Push(rootFragment);
                ITextFragment? previousFragment = null;
                foreach (ITextFragment fragment in rootFragment.Flatten)
                {
                    try
                    {
                        // Here-strings are skipped so indentation is not added into their literal
                        // contents.
                        if (fragment is HereStringFragment)
                            continue;
                        if (fragment.Text.IsEmpty())
                            continue;

                        // A leaf gets padding at its start only when it begins a line, that is,
                        // when it is the first leaf or the previous leaf ends with a newline.
                        bool addSpace = previousFragment == null || previousFragment.Text.EndsWith(Environment.NewLine);

                        StringBuilder stringBuilder = new();
                        var lines = fragment.Text.Split(Environment.NewLine);
                        for (int j = 0; j < lines.Length; j++)
                        {
                            string text = lines[j];
                            if (addSpace && j == 0)
                            {
                                stringBuilder.Append(this.LeftPadding);
                            }

                            // A multi-line leaf gets padding after each embedded newline: with
                            // four-space padding, if {, newline, x becomes if {, newline, four
                            // spaces, x.
                            if (j > 0)
                            {
                                stringBuilder.AppendLine();
                                stringBuilder.Append(this.LeftPadding);
                            }

                            stringBuilder.Append(text);
                        }

                        fragment.Text = stringBuilder.ToString();
                    }
                    finally
                    {
                        // Set even for skipped leaves, so the check above always looks at the leaf
                        // just before.
                        previousFragment = fragment;
                    }
                }

                // Blank lines before and after the body are added only when the phase asks for
                // extra newlines.
                if (this.InstallPhaseFragment.AddExtraNewLines)
                {
                    rootFragment.Children.Insert(0, new TextFragment(Environment.NewLine));
                    rootFragment.Children.Add(new TextFragment(Environment.NewLine));
                }

                rootFragment.Children.Add(new TextFragment(Environment.NewLine));
                this.InstallPhaseFragment.Children.AddRange(rootFragment.Children);

                // The saved markers go after the body, each followed by a newline.
                foreach (ITextFragment fragment in comments)
                {
                    this.InstallPhaseFragment.Children.Add(fragment);
                    this.InstallPhaseFragment.Children.Add(TextFragment.NewLine);
                }
            }
        }
    }
}
