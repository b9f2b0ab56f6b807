/*
 * Manages one named command inside a script fragment tree: finding its line, inserting it in a set
 * order or at the end, removing it, and editing its parameters. The constructor searches the
 * owner's subtree for a command fragment whose line starts with the command name and stores it as
 * CommandLine. The argument methods do nothing until CommandLine is set, either by that search or
 * by an add. Arguments are read through ScriptUtils, which maps each '-Name' to its raw value
 * text, and are rewritten by regular-expression replacement on the command line's text.
 */
using System.Text.RegularExpressions;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit;

public class PsCommand
{
    public PsCommand(
        CompositeTextFragment ownerFragment,
        string functionName,
        IReadOnlyCollection<string>? commandOrder = null)
    {
        OwnerFragment = ownerFragment;
        Command = functionName;
        // Commands are indented four spaces per depth level of the owner.
        LeftPadding = ScriptUtils.CalculatePadding(ownerFragment.Depth);
        CommandOrder = commandOrder ?? new List<string>().AsReadOnly();
        CommandLine = FindCommandLine();
    }

    public string Command { get; }

    public CompositeTextFragment OwnerFragment { get; }

    public string LeftPadding { get; }

    public ITextFragment? CommandLine { get; set; }

    private IReadOnlyCollection<string> CommandOrder { get; }

    public void AddCommand()
    {
        // Any text line in the owner's subtree that starts with the command name counts as
        // present. In that case nothing is inserted and CommandLine is left as it was.
        var foundLine = ScriptUtils.FindTextLine(line => line.TrimStart().StartsWith(Command), OwnerFragment);
        if (foundLine is not null)
        {
            return;
        }

        CommandLine = new CommandFragment(LeftPadding + Command, OwnerFragment.Depth);

        // At the top, a blank line goes first; elsewhere one is added only if the line above has
        // text. With extra new lines enabled, another blank goes in before the command, so
        // inserting at the top of an empty owner gives blank, blank, command.
        var index = FindNextLineIndex();
        if (index == 0)
        {
            OwnerFragment.Children.Insert(index++, TextFragment.NewLine);
        }
        else
        {
            var prvsLine = index - 1;
            if (prvsLine >= 0 &&
                !string.IsNullOrWhiteSpace(OwnerFragment.Children[prvsLine].Text))
            {
                OwnerFragment.Children.Insert(index++, TextFragment.NewLine);
            }
        }

        OwnerFragment.Children.Insert(index, CommandLine);

        // Inserting at the same index pushes the command down, so this blank line ends up directly
        // above it.
        if (OwnerFragment is not InstallPhaseCompositeFragment installPhaseCompositeFragment || installPhaseCompositeFragment.AddExtraNewLines)
        {
            OwnerFragment.Children.Insert(index, TextFragment.NewLine);
        }
    }

    /// <summary>
    /// Appends the command at the end of the owner unless it is already known. Returns its index
    /// among the owner's direct children, which is -1 when the known line sits in a nested
    /// composite.
    /// </summary>
    public int AddCommandLast(bool noEmptyLineBeforeCommand = false)
    {
        if (CommandLine is null)
        {
            if (!noEmptyLineBeforeCommand)
            {
                // Counts only the blank text fragments at the very start of the owner's children,
                // and adds a blank line before the command when fewer than two are there.
                var emptyLines = OwnerFragment.Children
                    .TakeWhile(fragment => fragment is TextFragment && string.IsNullOrWhiteSpace(fragment.Text))
                    .Count();

                if (emptyLines < 2)
                {
                    OwnerFragment.Children.Add(TextFragment.NewLine);
                }
            }

            CommandLine = new CommandFragment(LeftPadding + Command, OwnerFragment.Depth);
            OwnerFragment.Children.Add(CommandLine);
        }

        return OwnerFragment.Children.IndexOf(CommandLine);
    }

    public void RemoveCommand()
    {
        if (CommandLine is null)
        {
            return;
        }

        // The line is located by Equals anywhere in the owner's subtree, so it is removed from its
        // actual parent; a line no longer in the tree raises ArgumentOutOfRangeException.
        var (parentFragment, lineIndex) = MatchCommandLine();
        if (lineIndex == -1)
        {
            throw new ArgumentOutOfRangeException();
        }

        parentFragment!.Children.RemoveAt(lineIndex);
        CommandLine = null;
        // Cleanup runs on the owner's children at the removed index, where the line below now
        // sits.
        CleanupEmptyLinesAboveRemovedCommand(lineIndex);
    }

    /// <summary>
    /// argName includes its dash, matching the keys ScriptUtils builds. Adding '-Wait' to 'Start-X
    /// -Path a' gives 'Start-X -Path a -Wait'. An argument already present is left unchanged.
    /// </summary>
    public void AddCommandArgument(string argName, string argValue = "")
    {
        if (CommandLine is null)
        {
            return;
        }

        if (ScriptUtils.HasArg(CommandLine.Text, argName))
        {
            return;
        }

        if (!CommandLine.Text.EndsWith(" "))
        {
            CommandLine.Text += " ";
        }

        CommandLine.Text += argName;

        if (argValue.IsNotEmpty())
        {
            CommandLine.Text += $" {argValue}";
        }
    }

    public void UpdateCommandArgument(string argName, string argValue)
    {
        if (CommandLine is null)
        {
            return;
        }

        if (ScriptUtils.HasArg(CommandLine.Text, argName))
        {
            var prvsValue = ScriptUtils.FindArgValue(CommandLine.Text, argName);
            // The old name and value, with their surrounding whitespace, are replaced in one go.
            // 'Cmd -A 1 -B 2' updated with -A 5 matches ' -A 1 ' and becomes 'Cmd -A 5 -B 2'. A
            // missing argument is appended instead.
            var argPattern = BuildArgReplacePattern(argName, prvsValue);
            var argReplace = $" {argName} {argValue} ";
            CommandLine.Text = Regex.Replace(CommandLine.Text, argPattern, argReplace)
                .TrimEnd();

            return;
        }

        AddCommandArgument(argName, argValue);
    }

    public void RemoveCommandArgument(string argName)
    {
        if (CommandLine is null || !ScriptUtils.HasArg(CommandLine.Text, argName))
        {
            return;
        }

        var prvsValue = ScriptUtils.FindArgValue(CommandLine.Text, argName);
        var argPattern = BuildArgReplacePattern(argName, prvsValue);
        // Replacing with one space keeps the neighbours apart: 'Cmd -A 1 -B 2' without -A becomes
        // 'Cmd -B 2'.
        CommandLine.Text = Regex.Replace(CommandLine.Text, argPattern, " ").TrimEnd();
    }

    public bool HasArgument(string argName)
    {
        if (CommandLine is null)
        {
            return false;
        }

        return ScriptUtils.HasArg(CommandLine.Text, argName);
    }

    public string? GetArgumentValue(string argName)
    {
        if (CommandLine is null)
        {
            return null;
        }

        return ScriptUtils.FindArgValue(CommandLine.Text, argName);
    }

    /// <summary>
    /// Finds the run of blank text fragments through fromIndex, scanning up and down, and removes
    /// all but the expected number from its start: one blank normally, none in an install phase
    /// without extra new lines. Blanks at 3, 4 and 5 with fromIndex 4 give 5 - 3 - 1 = 1 removed at
    /// index 3. If fromIndex is not blank, both ends stay 0 and nothing is removed.
    /// </summary>
    public void CleanupEmptyLinesAboveRemovedCommand(int fromIndex)
    {
        if (fromIndex >= OwnerFragment.Children.Count)
        {
            return;
        }

        var startingOfEmptyLines = 0;
        var endingOfEmptyLines = 0;

        for (var i = fromIndex; i >= 0; i--)
        {
            if (OwnerFragment.Children[i] is not TextFragment textFragment ||
                !string.IsNullOrWhiteSpace(textFragment.Text))
            {
                break;
            }

            startingOfEmptyLines = i;
        }

        for (var i = fromIndex; i < OwnerFragment.Children.Count; i++)
        {
            if (OwnerFragment.Children[i] is not TextFragment textFragment ||
                !string.IsNullOrWhiteSpace(textFragment.Text))
            {
                break;
            }

            endingOfEmptyLines = i;
        }

        var expectedEmptyLines = OwnerFragment is InstallPhaseCompositeFragment { AddExtraNewLines: false }
            ? 0
            : 1;

        var emptyLinesCount = endingOfEmptyLines - startingOfEmptyLines - expectedEmptyLines;
        if (emptyLinesCount > 0)
        {
            OwnerFragment.Children.RemoveRange(startingOfEmptyLines, emptyLinesCount);
        }
    }

    /// <summary>
    /// CommandOrder lists command prefixes in the order they should appear, and the entries before
    /// this command's own entry are the ones it must follow. When the command is not in the list at
    /// all, it goes to the top. For example, order A, B, C for command C, with B's line at child 4,
    /// yields 5.
    /// </summary>
    private int FindNextLineIndex()
    {
        var atLine = 0;
        var orderedEntries = new List<string>();
        foreach (var entry in CommandOrder)
        {
            if (entry.StartsWith(Command))
            {
                break;
            }

            orderedEntries.Add(entry);
        }

        if (orderedEntries.Count == CommandOrder.Count)
        {
            return atLine;
        }

        atLine = -1;
        for (var i = 0; i < OwnerFragment.Children.Count; i++)
        {
            var fragment = OwnerFragment.Children[i];
            foreach (var entry in orderedEntries)
            {
                if (fragment is CommandFragment { Text: { } text } commandFragment &&
                    text.IsNotEmpty() &&
                    commandFragment.Text.TrimStart().StartsWith(entry))
                {
                    atLine = i;
                }
            }
        }

        // The index after the last earlier ordered command is used, or the top when none is
        // present.
        if (atLine == -1)
        {
            return 0;
        }

        return ++atLine;
    }

    /// <summary>
    /// Depth-first search that returns the command fragment whose own line starts with the command
    /// name; nested composites are pushed and searched after the current one's children.
    /// </summary>
    private CommandFragment? FindCommandLine()
    {
        var stack = new Stack<CompositeTextFragment>();
        stack.Push(OwnerFragment);
        while (stack.Count > 0)
        {
            var current = stack.Pop();
            for (var i = 0; i < current.Children.Count; i++)
            {
                var fragment = current.Children[i];
                if (fragment is CompositeTextFragment compositeFragment)
                {
                    stack.Push(compositeFragment);
                }
                else if (current is CommandFragment commandFragment &&
                         fragment.Text.TrimStart().StartsWith(Command))
                {
                    return current as CommandFragment;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Same traversal, but it matches the stored CommandLine by Equals and returns the child index
    /// within its direct parent.
    /// </summary>
    private (CompositeTextFragment? fragment, int lineIndex) MatchCommandLine()
    {
        var stack = new Stack<CompositeTextFragment>();
        stack.Push(OwnerFragment);
        while (stack.Count > 0)
        {
            var current = stack.Pop();
            for (var i = 0; i < current.Children.Count; i++)
            {
                var fragment = current.Children[i];
                if (CommandLine!.Equals(fragment))
                {
                    return (current, i);
                }

                if (fragment is CompositeTextFragment compositeFragment)
                {
                    stack.Push(compositeFragment);
                }
            }
        }

        return (null, -1);
    }

    /// <summary>
    /// The argument name goes into the pattern unescaped and the old value escaped; with no value
    /// the pattern matches the name alone, as for a switch.
    /// </summary>
    private string BuildArgReplacePattern(string argName, string? argValue)
    {
        var argPattern = @"\s*" + argName;
        if (argValue.IsNotEmpty())
        {
            argPattern += @"\s+" + Regex.Escape(argValue!);
        }

        argPattern += @"\s*";

        return argPattern;
    }
}
