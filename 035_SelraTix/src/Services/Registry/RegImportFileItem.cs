/*
 * Parses one .reg entry, a [key] line plus a name=value line, into key, name and value text for
 * WiX registry data. Typed values are rewritten with a prefix: dword as #, binary as #x, and
 * expandable string as #%. hex(7) values are decoded, with NUL separators shown as [~]. The Get
 * methods can escape brackets and, for items not under the 64-bit branch, insert WOW6432Node into
 * HKLM\SOFTWARE paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SelraTix.Commons;

namespace SelraTix.Services.Registry
{
	public class RegImportFileItem
	{
		private readonly string _keyLine;
		private readonly string _nameValueLine;
		private string _key;
		private string _name;
		private string _value;
		private bool _isHex7;
		private bool _escapeBrackets;

		/// <summary>
		/// The order matters: Init6432BitPathCheck reads _key, so InitKey must run before it.
		/// </summary>
		public RegImportFileItem(string keyLine, string nameValueLine)
		{
			_keyLine = keyLine;
			_nameValueLine = nameValueLine;
			InitKey();
			InitName();
			InitValue();
			Init6432BitPathCheck();
		}

		public bool Has64BitPath { get; private set; }
		public bool Has32BitPath { get; private set; }

		public string GetImportRegistryKey()
		{
			return GetFormattedValue(_key);
		}

		public string GetImportRegistryName()
		{
			return GetFormattedValue(_name);
		}

		public string GetImportRegistryValue()
		{
			string value = GetFormattedValue(_value);
			// For a decoded value such as "a\0b\0\0", RemoveLast drops the final character, giving
			// "a\0b\0", and the replace then gives "a[~]b[~]". An empty value or [~] is left
			// untrimmed.
			if (_isHex7)
			{
				if (!string.IsNullOrEmpty(_value) && _value != "[~]")
				{
					value = value.RemoveLast();
				}
				//replace NULL escape in hex(7) found in reg files as 00,00,00,00 to [~] in wix
				value = value.Replace("\0", "[~]");
			}
			
			return value;
		}

		public void EscapeBrackets()
		{
			_escapeBrackets = true;
		}

		/// <summary>
		/// Uses the MSI formatted-text escape for each bracket, so "a[1]" becomes "a[\[]1[\]]". All
		/// other characters are copied unchanged.
		/// </summary>
		private static string GetTextWithBracketsReplaced(string finalText)
		{
			StringBuilder finalTextBuilder = new StringBuilder();
			for (int i = 0; i < finalText.Length; i++)
			{
				char currentChar = finalText[i];
				if (currentChar == '[')
				{
					finalTextBuilder.Append("[\\[]");
				}
				else if (currentChar == ']')
				{
					finalTextBuilder.Append("[\\]]");
				}
				else
				{
					finalTextBuilder.Append(currentChar);
				}
			}
			finalText = finalTextBuilder.ToString();
			return finalText;
		}

		/// <summary>
		/// The tests ignore case. A key outside HKLM\SOFTWARE, such as one under HKEY_CURRENT_USER,
		/// sets neither flag.
		/// </summary>
		private void Init6432BitPathCheck()
		{
			Has64BitPath = _key.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE", StringComparison.OrdinalIgnoreCase) &&
			               !_key.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432NODE", StringComparison.OrdinalIgnoreCase);

			Has32BitPath = _key.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432NODE", StringComparison.OrdinalIgnoreCase);
		}

		private void InitKey()
		{
			// Strips the surrounding brackets from the trimmed line, so
			// "[HKEY_LOCAL_MACHINE\SOFTWARE\X]" becomes "HKEY_LOCAL_MACHINE\SOFTWARE\X".
			_key = (_keyLine.Trim().Substring(1)).RemoveLast();
		}

		private void InitName()
		{
			_name = string.Empty;
			// The pattern matches double-quoted strings that may contain backslash escapes such as
			// \". A name is taken only when there are one or two quoted strings and the line is
			// not a default-value line starting with @=.
			List<string> nameValueMatches = Regex.Matches(_nameValueLine, "\"[^\"\\\\]*(?:\\\\.[^\"\\\\]*)*\"").Cast<Match>().Select(x => x.Value).ToList();
			if (nameValueMatches.IsNotEmpty() && nameValueMatches.Count <= 2 && !_nameValueLine.StartsWith("@="))
			{
				_name = nameValueMatches.First().Substring(1);
				_name = _name.Remove(_name.Length - 1);
				_name = @"@".Equals(_name) ? string.Empty : _name;
				// \\ is unescaped before \", so a quoted "C:\\dir" becomes C:\dir.
				_name = _name.Replace(@"\\", @"\");
				_name = _name.Replace("\\\"", "\"");
			}
		}

		private void InitValue()
		{
			_value = string.Empty;
			List<string> nameValueMatches = Regex.Matches(_nameValueLine, "\"[^\"\\\\]*(?:\\\\.[^\"\\\\]*)*\"").Cast<Match>().Select(x => x.Value).ToList();
			// A quoted name with a quoted value, or @= followed by a quoted value, means a plain
			// string: the last quoted string is the value. Any other case is a typed value, read
			// from the text after "name"= or after @=.
			if ((nameValueMatches.IsNotEmpty() && nameValueMatches.Count == 2) ||
			    (_nameValueLine.StartsWith("@=") && nameValueMatches.Count == 1))
			{
				_value = nameValueMatches.Last().Substring(1);
				_value = _value.Remove(_value.Length - 1);
				_value = _value.Replace(@"\\", @"\");
				_value = _value.Replace("\\\"", "\"");
				_value = _value.Replace("\\\"", "\"");
			}
			else if (nameValueMatches.IsNotEmpty() || _nameValueLine.StartsWith("@="))
			{
				if(_nameValueLine.StartsWith("@="))
				{
					_value = _nameValueLine.Substring(2);
				}
				else if(nameValueMatches.IsNotEmpty())
				{
					_value = _nameValueLine.Substring(nameValueMatches.First().Length + "=".Length);
				}
				if (_value.StartsWith("dword:"))
				{
					// The hex digits are written as decimal, so dword:0000000a becomes #10.
					// Parsing into a signed int makes dword:ffffffff become #-1, and text that is
					// not hex throws FormatException.
					_value = "#" + int.Parse(_value.Substring("dword:".Length), System.Globalization.NumberStyles.HexNumber).ToString();
				}
				else if (_value.StartsWith("hex:"))
				{
					// Commas, line continuations and whitespace are removed, so hex:01,ab becomes
					// #x01ab.
					_value = "#x" + _value.Substring("hex:".Length).Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace(",", string.Empty).Replace("\\", string.Empty);
				}
				else if (_value.StartsWith("hex(b):"))
				{
					_value = "#x" + _value.Substring("hex(b):".Length).Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace(",", string.Empty).Replace("\\", string.Empty);
				}
				else if (_value.StartsWith("hex(7):"))
				{
					// The flag is set before the empty check, so an empty hex(7): value still gets
					// hex(7) handling in GetImportRegistryValue, which leaves the empty string
					// alone.
					_isHex7 = true;
					if (_value == "hex(7):")
					{
						_value = string.Empty;
						return;
					}

					_value = _value.Substring("hex(7):".Length).Replace(Environment.NewLine, string.Empty).Replace(",", string.Empty).RemoveWhitespace().Replace("\\", string.Empty).FromHexString();
					//a value that decodes to nothing is stored as [~]
					if (_value.IsEmpty())
					{
						_value = "[~]";
					}
				}
				else if(_value.StartsWith("hex(2):"))
				{
					// An empty hex(2): value gives just #%. Otherwise the decoded text loses its
					// last character before #% is put in front.
					if (_value == "hex(2):")
					{
						_value = "#%";
						return;
					}

					_value = "#%" + _value.Substring("hex(2):".Length).Replace(Environment.NewLine, string.Empty).Replace(",", string.Empty).RemoveWhitespace().Replace("\\", string.Empty).FromHexString().RemoveLast();

				}
			}
		}

		/// <summary>
		/// Key, name and value all go through this method, so in an item whose key is not 64-bit,
		/// HKLM\SOFTWARE paths inside the name and value text are rewritten too.
		/// </summary>
		private string GetFormattedValue(string finalText)
		{
			finalText = _escapeBrackets ? GetTextWithBracketsReplaced(finalText) : finalText;
			finalText = !Has64BitPath ? GetTextWith32BitPath(finalText) : finalText;
			return finalText;
		}

		/// <summary>
		/// For example, HKEY_LOCAL_MACHINE\SOFTWARE\X\Y becomes
		/// HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\X\Y. The HKEY_LOCAL_MACHINE\SOFTWARE prefix
		/// itself must match case exactly.
		/// </summary>
		private string GetTextWith32BitPath(string path)
		{
			// The lookahead ignores case, so a path that already contains WOW6432NODE in
			// any casing is left as it is.
			return Regex.Replace(path, @"HKEY_LOCAL_MACHINE\\SOFTWARE\\(?!(?i:WOW6432Node))(.*)",
				@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\$1");
		}
	}
}
