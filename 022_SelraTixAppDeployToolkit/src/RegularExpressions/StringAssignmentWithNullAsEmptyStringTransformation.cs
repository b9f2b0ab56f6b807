/*
 * Turns the right-hand side of a string assignment, such as " = 'abc'", into its bare value and
 * back. The quote character found on read is kept, so writing the value back reuses the file's
 * quoting.
 */
using SelraTix.Commons;
using static SelraTix.AppDeployToolkit.ScriptUtils;

namespace SelraTix.AppDeployToolkit.RegularExpressions;

public class StringAssignmentWithNullAsEmptyStringTransformation : IValueTransformation<string>
{
    private string? _lastReadEnclosingQuotes;

    public string ToDomain(string? fromFile)
    {
        if (fromFile.IsEmpty()) return fromFile!;

        // Remove spaces and '='
        string enclosedValue = fromFile!.TrimStart(" =".ToCharArray());
        // Remove enclosing quotes

        if (enclosedValue.Length < 2) return enclosedValue;

        char firstChar = enclosedValue.First(), lastChar = enclosedValue.Last();
        if (firstChar is '\'' or '"')
        {
            // Example: " = \"a b\"" trims to "\"a b\"", both ends match, so the double quote is
            // remembered and "a b" is unescaped and returned. A mismatched pair such as "'ab\"" is
            // returned as is.
            if (firstChar == lastChar)
            {
                _lastReadEnclosingQuotes = firstChar.ToString();
                enclosedValue = enclosedValue.RemoveFirst().RemoveLast();
                enclosedValue = ScriptUtils.UnEscapeString(enclosedValue, _lastReadEnclosingQuotes);
            }
        }

        return enclosedValue;
    }

    public string ToFile(string fromDomain)
    {
        // When nothing has been read, single quotes are used, so ToFile("x") yields " = 'x'", with
        // the value escaped by ScriptUtils.EscapeString.
        if (_lastReadEnclosingQuotes.IsEmpty()) _lastReadEnclosingQuotes = "'";

        var escapedString = ScriptUtils.EscapeString(fromDomain, _lastReadEnclosingQuotes);
        return $" = {_lastReadEnclosingQuotes}{escapedString}{_lastReadEnclosingQuotes}";
    }
}
