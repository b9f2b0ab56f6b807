/*
 * Converts a value between script text and a domain string by undoing or applying escaping for a
 * single-quote delimiter, both directions delegating to ScriptUtils.
 */
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.RegularExpressions
{
    public class SingleQuoteStringTransformation : IValueTransformation<string>
    {
        public string ToDomain(string fromFile)
        {
            return ScriptUtils.UnEscapeString(fromFile, "'");
        }

        public string ToFile(string fromDomain)
        {
            return ScriptUtils.EscapeString(fromDomain, "'");
        }
    }
}
