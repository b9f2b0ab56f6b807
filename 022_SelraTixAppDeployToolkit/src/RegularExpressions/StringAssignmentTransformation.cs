using System;
using System.Linq;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.RegularExpressions
{
    /// <summary>
    /// This converts between reading and writing a string formatted as = 'value' where 'value' is enclosed by either single or double quotes - to and from just the inner string content.
    /// This is necessary when the content changes.
    /// </summary>
    public class StringAssignmentTransformation : IValueTransformation<string>
    {
        #region Fields
        private string _lastReadEnclosingQuotes;
        #endregion

        #region Methods

        public string ToDomain(string fromFile)
        {
            if (fromFile.IsEmpty())
            {
                return fromFile;
            }

            char[] valueTrims = [' ', '='];

            string enclosedValue = fromFile.TrimStart(valueTrims);

            // A one-character value cannot hold a quote pair and is returned as is, e.g. " = x"
            // gives "x".
            if (enclosedValue.IsNotEmpty() && enclosedValue.Length < 2)
            {
                return enclosedValue;
            }

            char open = enclosedValue.FirstOrDefault();
            char close = enclosedValue.LastOrDefault();

            if (open == '\'' || open == '\"')
            {
                if (open == close)
                {
                    _lastReadEnclosingQuotes = open.ToString();
                    enclosedValue = enclosedValue.RemoveFirst().RemoveLast();
                    enclosedValue = ScriptUtils.UnEscapeString(enclosedValue, _lastReadEnclosingQuotes);
                }
            }

            // An empty value gives null only if this instance has never read a quoted value; " =
            // ''" gives an empty string.
            if (enclosedValue.IsEmpty() && _lastReadEnclosingQuotes.IsEmpty())
            {
                return null;
            }

            return enclosedValue;
        }

        public string ToFile(string fromDomain)
        {
            // null writes nothing, so the whole assignment text is dropped.
            if (fromDomain is null)
            {
                return string.Empty;
            }

            if (_lastReadEnclosingQuotes.IsEmpty())
            {
                _lastReadEnclosingQuotes = "'";
            }

            var val = ScriptUtils.EscapeString(fromDomain, _lastReadEnclosingQuotes);
            return $" = {_lastReadEnclosingQuotes}{val}{_lastReadEnclosingQuotes}";
        }
        #endregion
    }
}
