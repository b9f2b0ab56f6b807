/*
 * Parses a .reg export file into a multimap from each registry key to its values while the
 * constructor runs. Each bracketed line starts a new key. The lines that follow are collected,
 * joining backslash continuations, and turned into items by TryCreateItem, which decodes quoted
 * strings and dword, hex(b), hex, hex(7) and hex(2) values. A key with no values still gets one
 * item with a null name and value, so empty keys are kept.
 */
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System;
using System.Globalization;
using SelraTix.Commons;

namespace SelraTix.Services
{
    public class RegFile
    {
        /// <summary>
        /// Matches a double-quoted string that may contain backslash escapes, such as "a\"b".
        /// </summary>
        private const string BetweenQuotesRegex = @"""[^""\\]*(?:\\.[^""\\]*)*""";
        private const string EmptyRegistryName = "@";
        private const string NameValueSeperator = "=";
        private const string DefaultNameValuePattern = "@=";

        private readonly string _filePath;
        private readonly MultiMap<string, RegistryImportItem> _entries;

        public RegFile(string filePath)
        {
            _filePath = filePath;
            _entries = new MultiMap<string, RegistryImportItem>();

            var currentKey = string.Empty;
            var nameValueLines = string.Empty;        //Note: in some cases, reg entires span multiple lines, which should be considered a single name=value
            var hasItem = false;        /*Note: this is placed here to account for empty keys placed directly into reg files*/
            var readableLines = File.ReadLines(_filePath);
            foreach (var line in readableLines)
            {
                // Lines before the first key, such as the editor header, are ignored because
                // currentKey is still empty.
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // The previous key is stored as an empty item only if none of its lines
                    // produced a value.
                    if (!hasItem)
                    {
                        if(currentKey.IsNotEmpty())
                        {
                            _entries.Put(currentKey, new RegistryImportItem(currentKey, RegistryValueKind.String, null, null));
                        }
                    }
                    currentKey = ExtractKey(line);
                    hasItem = false;
                    nameValueLines = string.Empty;
                }
                else
                {
                    if (currentKey.IsNotEmpty())
                    {
                        nameValueLines += line;
                        var trimmedLines = nameValueLines.Trim();

                        // A trailing backslash means the value continues on the next line, so
                        // parsing waits. When parsing fails, the text is kept and the next line is
                        // appended to it.
                        if (!trimmedLines.EndsWith("\\") && trimmedLines.IsNotEmpty())
                        {
                            if (TryCreateItem(currentKey, trimmedLines, out var item))
                            {
                                _entries.Put(currentKey, item);
                                nameValueLines = string.Empty;
                                hasItem = true;
                            }
                        }
                    }
                }
            }
            // Same step for the last key, which has no following key line to trigger it.
            if (!hasItem)
            {
                if (currentKey.IsNotEmpty())
                {
                    _entries.Put(currentKey, new RegistryImportItem(currentKey, RegistryValueKind.String, null, null));
                }
            }
        }

        /// <summary>
        /// Drops the brackets: "[HKEY_CURRENT_USER\Software]" gives "HKEY_CURRENT_USER\Software",
        /// with RemoveLast removing the closing bracket.
        /// </summary>
        private string ExtractKey(string keyLine)
        {
            var key = keyLine.Trim().Substring(1);
            return key.RemoveLast();
        }

        private bool TryCreateItem(string key, string nameValueLine, out RegistryImportItem item)
        {
            var registryName = string.Empty;

            // The nameValueLine might have the full path in quotes, and the path can have '"' and '\'
            // characters in it e.g "C:\Windows\SomeFile\"", so the quoted parts are matched instead of split
            var parts = Regex.Matches(nameValueLine, BetweenQuotesRegex).Cast<Match>().Select(match => match.Value).ToList();

            // The name comes from the first quoted part when there are one or two parts. "@="
            // lines have no name, and a quoted "@" also means the default (empty) name. Escaped
            // backslashes and quotes are unescaped.
            if (parts.IsNotEmpty() && parts.Count <=2 && nameValueLine.StartsWith(DefaultNameValuePattern) == false)
            {
                registryName = parts.First().Substring(1);
                registryName = registryName.Remove(registryName.Length - 1);
                registryName = registryName == EmptyRegistryName ? string.Empty : registryName;
                registryName = registryName.Replace(@"\\", @"\");
                registryName = registryName.Replace(@"\""", @"""");
            }

            // Two quoted parts, or "@=" with one quoted part, is a plain string value. Example:
            // "Path"="C:\\App" gives the name Path and the value C:\App.
            if ((parts.IsNotEmpty() && parts.Count == 2) || (nameValueLine.StartsWith(DefaultNameValuePattern) && parts.Count == 1))
            {
                var registryValue = string.Empty;
                //value is first part of nameValueLine if the name is not provided with a value, which means the default value and the name is not there.(Ex: @="Adobe Distiller")
                registryValue = parts.Last().Substring(1);
                registryValue = registryValue.Remove(registryValue.Length - 1);
                registryValue = registryValue.Replace(@"\\", @"\");
                registryValue = registryValue.Replace(@"\""", @"""");
                registryValue = registryValue.Replace(@"\""", @"""");

                item = new RegistryImportItem(key, RegistryValueKind.String, registryName, registryValue);
                return true;
            }
            // Otherwise the value is typed by its prefix. Text with no known prefix stays a String
            // holding the raw text, and so does a hex form with nothing after its prefix.
            if (parts.IsNotEmpty() || nameValueLine.StartsWith(DefaultNameValuePattern))
            {
                object registryValue = null;

                RegistryValueKind valueKind = RegistryValueKind.String;
                string valueToParse = string.Empty;

                if (nameValueLine.StartsWith(DefaultNameValuePattern))
                {
                    valueToParse = nameValueLine.Substring(2);
                }
                else if (parts.IsNotEmpty())
                {
                    valueToParse = nameValueLine.Substring((parts.First() + NameValueSeperator).Length);
                }

                registryValue = valueToParse;

                if (valueToParse.StartsWith("dword:"))
                {
                    // "dword:0000001f" gives 31, because the digits are read as hex.
                    registryValue = int.Parse(valueToParse.Substring("dword:".Length), NumberStyles.HexNumber);

                    valueKind = RegistryValueKind.DWord;
                }
                else if (valueToParse.StartsWith("hex(b):"))
                {
                    // Continuation backslashes, whitespace and commas are stripped, leaving one
                    // hex string of the bytes in file order.
                    var stringValue = valueToParse.Substring("hex(b):".Length).Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace(",", string.Empty).Replace("\\", string.Empty);
                    if (BitConverter.IsLittleEndian)
                    {
                        // The file lists QWord bytes least significant first, so on little-endian
                        // hardware parsing and then reversing the bytes restores the number. For
                        // example "01,00,00,00,00,00,00,00" reads as 0x0100000000000000 and comes
                        // back as 1.
                        registryValue = long.Parse(BitConverter.ToString(BitConverter.GetBytes(long.Parse(stringValue, NumberStyles.HexNumber))).Replace("-", ""), NumberStyles.HexNumber);
                    }
                    else
                    {
                        registryValue = long.Parse(stringValue, NumberStyles.AllowHexSpecifier);
                    }
                    valueKind = RegistryValueKind.QWord;
                }
                else if (valueToParse.StartsWith("hex:"))
                {
                    valueKind = RegistryValueKind.Binary;
                    string hexString = valueToParse.Substring("hex:".Length);
                    if (hexString.IsNotEmpty())
                    {
                        // Comma-separated byte pairs become a byte array; for example "0a,ff"
                        // gives {0x0A, 0xFF}.
                        registryValue = hexString.Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace("\\", string.Empty).Split(',').Select(hex => Convert.ToByte(hex, 16)).ToArray();
                    }
                }
                else if (valueToParse.StartsWith("hex(7):"))
                {
                    valueKind = RegistryValueKind.MultiString;
                    string hexString = valueToParse.Substring("hex(7):".Length);
                    if (hexString.IsNotEmpty())
                    {
                        // The decoded text has its last character removed and is split on NUL,
                        // dropping empty entries, giving the string array that TransformValue
                        // expects.
                        registryValue = hexString.Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace("\\", string.Empty).Replace(",", string.Empty).FromHexString().RemoveLast().Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                }
                else if (valueToParse.StartsWith("hex(2):"))
                {
                    valueKind = RegistryValueKind.ExpandString;
                    string hexString = valueToParse.Substring("hex(2):".Length);
                    if (hexString.IsNotEmpty())
                    {
                        registryValue = hexString.Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace("\\", string.Empty).Replace(",", string.Empty).FromHexString();
                    }
                }

                item = new RegistryImportItem(key, valueKind, registryName, registryValue);
                return true;
            }
            item = null;
            return false;
        }

        public string FilePath => _filePath;

        public MultiMap<string, RegistryImportItem> Entries => _entries;
    }
}
