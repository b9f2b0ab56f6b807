/*
 * Finds, reads and rewrites one detection call inside an owner fragment of a script. The
 * constructor finds the marker line whose trimmed start matches the command given to the base type
 * and keeps it as CommandLine. DetectionKey reads the first non-blank child after that marker,
 * cuts off the function name and the -Key switch, and unquotes the value. Setting a key writes a
 * double-quoted call after the marker; setting it empty removes the marker together with the call.
 */
using System;
using System.Collections.Generic;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit;

/// <summary>
/// Represents a specialized command for handling detection logic.
/// </summary>
public class AppDetectionCommand
    : PsCommand
{
    /// <summary>
    /// Function name written at the start of the generated call; the getter cuts exactly this many
    /// characters off the call line.
    /// </summary>
    private readonly String _realFunctionName;
    public AppDetectionCommand(CompositeTextFragment ownerFragment, String functionName, IReadOnlyCollection<String>? commandOrder = null)
        : base(ownerFragment, "## Master Wrapper detection", commandOrder)
    {
        _realFunctionName = functionName;
        // Stays null when no child line matches; the getter then returns null and clearing the key
        // does nothing.
        CommandLine = ScriptUtils.FindTextLine(
            (line) => line.TrimStart().StartsWith(this.Command),
            OwnerFragment, null)?.TextLine;
    }

    /// <summary>
    /// Gets or sets the detection key.
    /// </summary>
    public String? DetectionKey
    {
        get
        {
            if (this.CommandLine == null)
                return null;
            Int32 commandIndex = OwnerFragment.Children.IndexOf(this.CommandLine);
            // A marker that is the last child has no call after it.
            if (OwnerFragment.Children.Count - 1 == commandIndex)
                return null;
            String? key = null;
            for (Int32 i = commandIndex + 1; i < OwnerFragment.Children.Count; ++i)
            {
                key = OwnerFragment.Children[i].Text;
                if (!String.IsNullOrWhiteSpace(key))
                {
                    // Characters are cut by length, not matched, so the line must be the function
                    // name, then -Key, then the value. Example with function name Get-X: the line
                    // Get-X -Key "a" trims, loses Get-X, then loses -Key, leaving "a" in quotes.
                    key = key.Trim().Substring(_realFunctionName.Length).TrimStart().Substring("-Key".Length).TrimStart();
                    // A value in double or single quotes is unescaped for that quote character; an
                    // unquoted value is returned as written.
                    if (key.StartsWith('"') && key.EndsWith('"'))
                    {
                        key = key[1..^1].UnEscapeString("\"");
                        break;
                    }

                    if (key.StartsWith('\'') && key.EndsWith('\''))
                    {
                        key = key[1..^1].UnEscapeString("'");
                        break;
                    }

                    break;
                }
            }

            return key;
        }
        set
        {
            if (this.OwnerFragment == null)
                return;
            if (value.IsNotEmpty())
            {
                // The value is always written in double quotes with inner double quotes escaped,
                // which the getter reverses.
                String line = $"{this.LeftPadding}{_realFunctionName} -Key \"{value.EscapeString("\"")}\"";
                Int32 lastIndex;
                if (this.OwnerFragment is InstallPhaseCompositeFragment { AddExtraNewLines: false })
                {
                    lastIndex = this.AddCommandLast(true);
                }
                else
                {
                    lastIndex = this.AddCommandLast(false);
                }

                // When the marker is the last child there is no old call, so a newline, the call
                // and another newline are appended.
                if (this.OwnerFragment.Children.Count - 1 == lastIndex)
                {
                    this.OwnerFragment.Children.Add(TextFragment.NewLine);
                    this.OwnerFragment.Children.Add(new TextFragment(line));
                    this.OwnerFragment.Children.Add(TextFragment.NewLine);
                }
                else
                {
                    // Otherwise the first non-blank line after the marker is taken to be the old
                    // call and is replaced in place; with only blank lines after it, the call is appended.
                    Boolean replaced = false;
                    for (Int32 i = lastIndex + 1; i < this.OwnerFragment.Children.Count; ++i)
                    {
                        if (!String.IsNullOrWhiteSpace(this.OwnerFragment.Children[i].Text))
                        {
                            this.OwnerFragment.Children[i] = new TextFragment(line);
                            replaced = true;
                            break;
                        }
                    }

                    if (!replaced)
                    {
                        this.OwnerFragment.Children.Add(new TextFragment(line));
                        this.OwnerFragment.Children.Add(TextFragment.NewLine);
                    }
                }
            }
            else
            {
                if (this.CommandLine == null)
                    return;
                Int32 commandIndex = OwnerFragment.Children.IndexOf(this.CommandLine);
                Int32 count = 1;
                // Counts the marker plus the following plain text or command children, up to and
                // including the first non-blank one, and stops before any other fragment type;
                // marker, newline, call gives a count of 3.
                for (Int32 i = commandIndex + 1; i < OwnerFragment.Children.Count; ++i)
                {
                    ITextFragment child = OwnerFragment.Children[i];
                    if (child is not TextFragment and not CommandFragment)
                        break;
                    ++count;
                    if (!String.IsNullOrWhiteSpace(child.Text))
                        break;
                }

                this.OwnerFragment.Children.RemoveRange(commandIndex, count);
                // Forgetting the removed marker makes later reads return null.
                this.CommandLine = null;
                this.CleanupEmptyLinesAboveRemovedCommand(commandIndex);
            }
        }
    }
}
