/*
 * Composite fragment for an array subexpression, delimited by the @( and ) tokens.
 */
using System.Management.Automation.Language;

namespace SelraTix.AppDeployToolkit;

public class ArrayFragment(int level)
    : CompositeTextFragment(level)
{
    public const TokenKind StartToken = TokenKind.AtParen;

    public const TokenKind EndToken = TokenKind.RParen;
}
