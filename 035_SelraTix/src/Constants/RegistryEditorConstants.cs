/*
 * Shared string literals for reading and writing registry export text: the header line, key
 * brackets and separators, quoting, the "@" default-value name, and regex patterns for bracketed
 * keys and quoted values.
 */
using System;
using System.Collections.Generic;

namespace SelraTix.Constants
{
    public static class RegistryEditorConstants
    {
        public const string FirstLineInRegFile = "Windows Registry Editor Version 5.00";
        public const string RegistryKeySeperator = @"\";
        public const string HexNewLineSeperator = @"\";

        public const string BeginningOfKey = "[";
        public const string EndOfKey = "]";

        public const string Quote = "\"";
        public const string EmptyRegistryName = "@";
        public const string NameValueSeperator = "=";

        public const string BetweenBracketsRegex = @"\[([^]]*)\]";
        /// <summary>
        /// Matches a whole double-quoted run in which a backslash escapes the next character, so
        /// "a\"b" is one match instead of ending at the inner quote.
        /// </summary>
        public const string BetweenQuotesRegex = @"""[^""\\]*(?:\\.[^""\\]*)*""";

        public const string AddKey = "+";
        public const string DeleteKey = "-";
        public const string AddAndDeleteKey = "*";

        /// <summary>
        /// Gathers the three marker strings above behind a read-only wrapper, so callers cannot
        /// alter the shared list.
        /// </summary>
        public static readonly IReadOnlyCollection<string> SkippedNames =
            new List<string>() { AddKey, DeleteKey, AddAndDeleteKey }.AsReadOnly();
    }
}
