using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SelraTix.Commons;
using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
    public class RegFile
    {
        private const string BetweenQuotesRegex = @"""[^""\\]*(?:\\.[^""\\]*)*""";
        private const string EmptyRegistryName = "@";
        private const string NameValueSeperator = "=";
        private const string DefaultNameValuePattern = EmptyRegistryName + NameValueSeperator;

        private readonly string _filePath;
        /// <summary>
        /// Keyed by registry key path; one key can hold many value entries.
        /// </summary>
        private readonly MultiMap<string, RegistryImportItem> _entries;

        public RegFile(string filePath)
        {
            _filePath = filePath;
            _entries = new MultiMap<string, RegistryImportItem>();

            var nextKey = string.Empty;
            var nextNameValueString = string.Empty;
            var nextLineIsNameValuePair = false;
            // Lines before the first "[...]" header are ignored.
            foreach (var nextLine in File.ReadLines(_filePath))
            {
                // if the next line starts with "[" and ends with "]", then it
                // is indicating the next key
                if (nextLine.StartsWith("[") && nextLine.EndsWith("]"))
                {
                    // if the next line indicates the next key and it is different
                    // than the last key, then the last key must be empty
                    // and we need to save it out as an empty string
                    if (!nextLineIsNameValuePair && nextKey.IsNotEmpty())
                    {
                        // A key header followed by no parsed value is still recorded, as an item
                        // with no name and no value, so that empty keys are created.
                        _entries.Put(nextKey, new RegistryImportItem {Key = nextKey, Type = RegistryType.String});
                    }

                    nextKey = ExtractKey(nextLine);
                    nextLineIsNameValuePair = false;
                }
                else if (nextKey.IsNotEmpty())
                {
                    // if the next key has been identified then load the
                    // data, but we have not processed the data yet
                    nextNameValueString += nextLine;

                    // the processed data should contain no whitespace
                    // on the ends
                    var processedNameValueString = nextNameValueString.Trim();

                    // if the next line ends with a "\" then it is indicating
                    // there is more data for the processed line. 
                    RegistryImportItem result;
                    // Lines accumulate until the joined text no longer ends in "\" and parses. A
                    // line that fails to parse stays in the buffer and is joined with the next
                    // line.
                    if (!processedNameValueString.EndsWith("\\") &&
                        processedNameValueString.IsNotEmpty() &&
                        TryCreateItem(nextKey, processedNameValueString, out result))
                    {
                        // only add the processed name value pair if
                        // the regular values for a name value string
                        // exist and there is no continuation
                        _entries.Put(nextKey, result);
                        nextNameValueString = string.Empty;
                        nextLineIsNameValuePair = true;
                    }
                }
            }

            // in case the last key does not have an entry
            // we need to add it with an empty value
            if (!nextLineIsNameValuePair && nextKey.IsNotEmpty())
            {
                _entries.Put(nextKey, new RegistryImportItem { Key = nextKey, Type = RegistryType.String });
            }
        }

        public string FilePath => _filePath;
        public MultiMap<string, RegistryImportItem> Entries => _entries;

        private string ExtractKey(string keyLine)
        {
            // Removes the surrounding brackets; the header is expected to be at least two
            // characters long.
            return keyLine.Trim().Substring(1).RemoveLast(); // the first "[" and the last "]"
        }

		private bool TryCreateItem(string key, string nameValueLine, out RegistryImportItem item)
		{
            var registryName = string.Empty;
            var betweenQuotes = Regex.Matches(nameValueLine, BetweenQuotesRegex).Cast<Match>().Select(x => x.Value).ToList();
            // A name is taken only from a line that does not start with "@=", and only when it
            // holds one or two quoted strings. A quoted "@" name becomes the empty (default) name.
            if (betweenQuotes.IsNotEmpty() && betweenQuotes.Count <= 2 && !nameValueLine.StartsWith(DefaultNameValuePattern))
            {
                registryName = betweenQuotes.First().Substring(1);//remove to get off enclosing "
                registryName = registryName.Remove(registryName.Length - 1); //remove to get off enclosing "
                registryName = EmptyRegistryName.Equals(registryName) ? string.Empty : registryName;
                registryName = registryName.Replace(@"\\", @"\");
                registryName = registryName.Replace(@"\""", @"""");
            }

            // A quoted value, either "name"="value" or @="value", is a plain string. Escaped
            // backslashes and quotes are unescaped.
            if (betweenQuotes.IsNotEmpty() && betweenQuotes.Count is 2
                || nameValueLine.StartsWith(DefaultNameValuePattern) && betweenQuotes.Count is 1)
            {
                string value = string.Empty;
                value = betweenQuotes.Last().Substring(1);//remove to get off enclosing "
                value = value.Remove(value.Length - 1); //remove to get off enclosing "
                value = value.Replace(@"\\", @"\");
                value = value.Replace(@"\""", @"""");
                value = value.Replace(@"\""", @"""");
                item = new RegistryImportItem { Key = key, Type = RegistryType.String, Name = registryName, Value = value };
                return true;
            }

            // Unquoted values (dword, hex forms) land here. An unknown prefix keeps the raw text
            // as a string value.
            if (betweenQuotes.IsNotEmpty() || nameValueLine.StartsWith(DefaultNameValuePattern))
            {
                object value = null;
                var type = RegistryType.String;
                var valuePortion = string.Empty;

                if (nameValueLine.StartsWith(DefaultNameValuePattern))
                {
                    // Skips the two characters of "@=".
                    valuePortion = nameValueLine.Substring(2);
                }
                else if (betweenQuotes.IsNotEmpty())
                {
                    // Skips the quoted name exactly as written, plus "=".
                    valuePortion = nameValueLine.Substring((betweenQuotes.First() + NameValueSeperator).Length);
                }

                value = valuePortion;
                if (valuePortion.StartsWith("dword:"))
                {
                    // examples: 
                    //    "LogLevel"=dword:00000001
                    //    "Secure Startup"=dword:00000002
                    value = Int32.Parse(valuePortion.Substring("dword:".Length), NumberStyles.HexNumber);
                    type = RegistryType.DWord;
                }
                else if(valuePortion.StartsWith("hex(b):"))
                {
                    // example: 
                    //     "ExpirationTime"=hex(b):\
                    //         d4,c3,b2,\ 
                    //         a1,00,00

                    var haxString = valuePortion.Substring("hex(b):".Length).Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace(",", string.Empty).Replace("\\", string.Empty);

                    // hex(b) bytes are stored least significant first. For example
                    // d4,c3,b2,a1,00,00,00,00 is read as 0xd4c3b2a100000000, and its bytes are
                    // then reversed to give 0x00000000a1b2c3d4.
                    if (BitConverter.IsLittleEndian)
                    {
                        value = long.Parse(BitConverter.ToString(BitConverter.GetBytes(long.Parse(haxString, NumberStyles.HexNumber))).Replace("-", string.Empty), NumberStyles.HexNumber);
                    }
                    else
                    {
                        value = long.Parse(haxString, NumberStyles.AllowHexSpecifier);
                    }

                    type = RegistryType.QWord;
                }
                else if(valuePortion.StartsWith("hex:"))
                {
                    // example:
                    //   "Hex binary data"=hex:4d,6f,64,65,6c,20,42,00
                    //   "MyList"=hex:07,00,00,00,4d,00,6f,00,64,00,65,00,6c,00,00,00,55,00,6c,00,74,00,72,
                    //               61,00,20,00,53,00,65,00,63,00,75,00,72,00,65,00,00,00,00,00
                    type = RegistryType.Binary;
                    var possibleHex = valuePortion.Substring("hex:".Length);
                    // When the list of bytes is empty, the value is an empty byte array.
                    value = new byte[0];
                    if (possibleHex.IsNotEmpty())
                    {
                        // Line breaks, whitespace and continuation backslashes are stripped before
                        // each comma-separated pair becomes a byte.
                        value = possibleHex.Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace("\\", string.Empty).Split(',').Select(hex => Convert.ToByte(hex, 16)).ToArray();
                    }
                }
                else if(valuePortion.StartsWith("hex(7):"))
                {
                    // example:
                    //    "BackupRestore"=hex(7):53,00,79,00,73,00,74,00,65,00,6d,00,20,00,52,00,65,00,73,00,74,
                    //                           00,6f,00,72,00,65,00,00,00,4e,00,74,00,42,00,61,00,63,00,6b,00,75,
                    //                           00,70,00,00,00,00,00
                    type = RegistryType.MultiString;
                    value = new string[0];
                    var possibleHex = valuePortion.Substring("hex(7):".Length);
                    if (possibleHex.IsNotEmpty())
                    {
                        // The final terminator is dropped and the text is split on NUL, with empty
                        // entries discarded. This leaves only the non-empty strings.
                        value = possibleHex.Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace("\\", string.Empty).Replace(",", string.Empty).FromHexString().RemoveLast().Split(new[] { (char)0 }, StringSplitOptions.RemoveEmptyEntries);
                    }
                }
                else if(valuePortion.StartsWith("hex(2):"))
                {
                    // example:
                    //    "One line of text"=hex(2):50,00,75,00,74,00,74,00,65,00,7a,00,65,00,20,00,65,00,6e,00,20,\
                    //                       00,75,00,6e,00,20,00,73,00,65,00,75,00,6c,00,20,00,6d,00,6f,00,74,00,\
                    //                       20,00,00,00
                    type = RegistryType.ExpandString;
                    value = string.Empty;
                    var possibleHex = valuePortion.Substring("hex(2):".Length);
                    if (possibleHex.IsNotEmpty())
                    {
                        // Unlike hex(7), the trailing NUL is not removed here.
                        value = possibleHex.Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace("\\", string.Empty).Replace(",", string.Empty).FromHexString();
                    }
                }

                item = new RegistryImportItem {Key = key, Type = type, Name = registryName, Value = value };
                return true;
            }

            item = null;
            return false;
		}
	 }
}
