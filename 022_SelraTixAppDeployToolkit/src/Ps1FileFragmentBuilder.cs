/*
 * Turns PowerShell script text into a tree of text fragments that can be edited and written back.
 * Build tokenizes the text with the PowerShell parser and walks the tokens once, keeping a stack
 * whose top is the composite that receives new fragments. Each token becomes a fragment that
 * carries the whitespace before it on its line. Tokens that open a command, function, block, hash
 * table, array or #region push a new composite, and closing tokens or markers pop it. Plain tokens
 * on one line are merged into a single text fragment, so each line's text is kept intact.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation.Language;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit;

public class Ps1FileFragmentBuilder : ITextFragmentBuilder<RootFragment>
{
    public RootFragment Build(string text)
    {
        var rootFragment = new RootFragment();
        // The root is never popped, because both close checks need a command, block, function,
        // hash table, array or region on top, so Peek always has a composite to return.
        var fragmentStack = new Stack<CompositeTextFragment>();
        fragmentStack.Push(rootFragment);

        // Parse errors are discarded; only the token list is used.
        Parser.ParseInput(text, out var tokens, out _);
        Token previousToken = null;

        foreach (var token in tokens)
        {
            if (token.Kind == TokenKind.EndOfInput)
                break;

            var currentComposite = fragmentStack.Peek();
            var previousTextFragment = currentComposite.Children.LastOrDefault();

            // A command ends at a newline, pipe, semicolon or closing brace. It is popped before
            // that token is placed, so the terminator lands in the enclosing composite. A '}' then
            // also closes that enclosing block below: in '{ Get-Item }' the '}' ends the command
            // and then the code block.
            if (CanCloseBeforeFragmentCreated(currentComposite, token))
            {
                fragmentStack.Pop();
                currentComposite = fragmentStack.Peek();
                previousTextFragment = currentComposite.Children.LastOrDefault();
            }

            // The whitespace before the token is prefixed to its text, so joining the fragments
            // reproduces the original spacing.
            var offsetCharacters = CalculateOffsetCharacters(token, previousToken);
            var nextFragment = CreateNextFragment(token, currentComposite, offsetCharacters);

            // Plain text merges onto the previous text fragment only within one line. Newline and
            // line-continuation tokens, and the first token after them, always start a new
            // fragment, and here-strings and comments always stay separate. For example, '$a = 1'
            // becomes one fragment followed by a separate newline fragment.
            if (nextFragment is TextFragment &&
                nextFragment is not HereStringFragment &&
                nextFragment is not CommentFragment &&
                previousTextFragment is TextFragment &&
                token.Kind is not TokenKind.NewLine &&
                token.Kind is not TokenKind.LineContinuation &&
                previousToken is not null &&
                previousToken.Kind != TokenKind.NewLine &&
                previousToken.Kind != TokenKind.LineContinuation)
            {
                previousTextFragment.Text += nextFragment.Text;
            }
            else
            {
                currentComposite.Children.Add(nextFragment);
            }

            // A new composite receives the following tokens; otherwise the current token may be
            // the one that ends the current composite.
            if (nextFragment is CompositeTextFragment compositeFragment)
            {
                fragmentStack.Push(compositeFragment);
            }
            else if (CanCloseAfterFragmentCreated(currentComposite, token))
            {
                fragmentStack.Pop();
                currentComposite = fragmentStack.Peek();
            }

            previousToken = token;
        }

        return rootFragment;
    }

    /// <summary>
    /// Chooses the fragment type from the token kind. Composites that open a nested scope take a
    /// depth one deeper than their parent, while commands and regions keep the parent's depth.
    /// Every composite gets the token's own text as its first child, so its opening line survives
    /// in the output.
    /// </summary>
    private static ITextFragment CreateNextFragment(
        Token token,
        CompositeTextFragment parentFragment,
        string offsetCharacters)
    {
        var text = offsetCharacters + token.Text;
        ITextFragment fragment;

        if (token.Kind == TokenKind.Comment && token.Extent.Text.StartsWith(RegionFragment.RegionMarker))
        {
            fragment = new RegionFragment(parentFragment.Depth);
        }
        else if (token.Kind == TokenKind.Comment) { fragment = new CommentFragment(text); }
        else if (token.Kind == TokenKind.HereStringLiteral || token.Kind == TokenKind.HereStringExpandable)
        {
            fragment = new HereStringFragment(text);
        }
        else if (token.Kind == TokenKind.Generic && token.TokenFlags.HasFlag(TokenFlags.CommandName))
        {
            fragment = new CommandFragment(parentFragment.Depth);
        }
        else if (token.Kind == TokenKind.Function)
        {
            fragment = new FunctionFragment(parentFragment.Depth + 1);
        }
        else if (token.Kind == TokenKind.LCurly &&
                 (parentFragment is not FunctionFragment functionFragment || functionFragment.Text.Contains('{')))
        {
            // A '{' inside a function whose text has no '{' yet stays plain text in the function
            // header, so the function itself holds the body and its matching '}' closes it; any
            // later '{' opens a nested code block.
            fragment = new CodeBlock(parentFragment.Depth + 1);
        }
        else if (token.Kind == TokenKind.AtCurly) { fragment = new HashTable(parentFragment.Depth + 1); }
        else if (token.Kind == TokenKind.AtParen) { fragment = new ArrayFragment(parentFragment.Depth + 1); }
        else fragment = new TextFragment(text);

        if (fragment is RegionFragment regionFragment)
        {
            // The region marker keeps its text as a comment child, which RegionName later reads.
            var regionMark = new CommentFragment(text);
            regionFragment.Children.Add(regionMark);
        }
        else if (fragment is CompositeTextFragment compositeFragment)
        {
            var textFragment = new TextFragment(text);
            compositeFragment.Children.Add(textFragment);
        }

        return fragment;
    }

    // calculates white spaces up to scriptextent first char position
    private static string CalculateOffsetCharacters(Token currentToken, Token previousToken)
    {
        // Line is the whole source line containing the token start, so the gap can be cut from it
        // by column.
        var lineInput = currentToken.Extent.StartScriptPosition.Line;

        if (lineInput.IsEmpty())
        {
            return string.Empty;
        }

        if (previousToken == null)
        {
            // Columns are 1-based, so for the first token the prefix is everything before its
            // start column; a first token at column 5 yields the four leading characters.
            var startPsIndex = currentToken.Extent.StartColumnNumber - 1;
            if (lineInput.Length >= startPsIndex)
            {
                return currentToken.Extent.StartScriptPosition.Line[..(currentToken.Extent.StartColumnNumber -
                                                                       1)];
            }
        }
        else
        {
            // Later tokens take the text between the previous token's end column and this token's
            // start. 'Write-Host  x' gives end column 11 and start column 13, so two spaces are
            // cut from index 10. A zero or negative gap, or a range past the line end, yields no
            // offset.
            var offsetLength = currentToken.Extent.StartColumnNumber - previousToken.Extent.EndColumnNumber;
            var offsetStartIndex = previousToken.Extent.EndColumnNumber - 1;
            if (offsetLength > 0 && lineInput.Length > offsetStartIndex && lineInput.Length >= offsetStartIndex + offsetLength)
            {
                return lineInput.Substring(offsetStartIndex, offsetLength);
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Commands are the only composites closed before the terminating token is placed.
    /// </summary>
    private static bool CanCloseBeforeFragmentCreated(CompositeTextFragment currentComposite, Token currentToken)
    {
        return currentComposite is CommandFragment &&
               (currentToken.Kind == TokenKind.NewLine ||
                currentToken.Kind == TokenKind.Pipe ||
                currentToken.Kind == TokenKind.Semi ||
                currentToken.Kind == TokenKind.RCurly);
    }

    /// <summary>
    /// Blocks, functions and hash tables close on '}', arrays on ')', and regions on a comment
    /// starting with #endregion, each after that token has been added as their last child.
    /// </summary>
    private static bool CanCloseAfterFragmentCreated(CompositeTextFragment currentComposite, Token currentToken)
    {
        if (currentComposite is CodeBlock or FunctionFragment or HashTable)
        {
            return currentToken.Kind == TokenKind.RCurly;
        }

        if (currentComposite is ArrayFragment)
        {
            return currentToken.Kind == TokenKind.RParen;
        }

        return currentComposite is RegionFragment &&
               currentToken.Kind == TokenKind.Comment &&
               currentToken.Text
                   .TrimStart()
                   .StartsWith(RegionFragment.EndRegionMarker);
    }

    /// <summary>
    /// One shared instance is enough, since the stack and previous token are locals of Build.
    /// </summary>
    public static readonly Ps1FileFragmentBuilder Default = new();
}
