/*
 * Splits one registry name/value line into a key, a name, a value and a value type, all worked out
 * once in the constructor. Each Init method reads the raw lines on its own, and the name and value
 * steps use the same quoted-token regex.
 */
using SelraTix.Commons;

using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace SelraTix.Registry
{
	public enum RegImportFileItemType
	{
		String,
		Binary,
		DWord,
		QWord,
		ExpandString,
		MultiString
	};
	public class RegImportFileItem
	{
		#region Constructor/Destructor
		public RegImportFileItem(string keyLine, string nameValueLine)
		{
			_keyLine = keyLine;
			_nameValueLine = nameValueLine;

			InitKey();
			InitName();
			InitTypeAndValue();
		}
		#endregion

		#region Fields
		private const string EmptyRegistryName = "@";
		/// <summary>
		/// Matches one double-quoted token that may contain backslash escapes, such as an escaped
		/// quote inside a name.
		/// </summary>
		private const string BetweenQuotesRegex = "\"[^\"\\\\]*(?:\\\\.[^\"\\\\]*)*\"";
		private const string NameValueSeparator = "=";

		private readonly string _keyLine;
		private readonly string _nameValueLine;
		private string _key;
		private string _name;
		private string _value;
		private RegImportFileItemType _type;
		#endregion
		#region Properties
		public string Name => _name;

		public string Value => _value;

		public string Key => _key;

		public string  NameValueLine => _nameValueLine;

		public RegImportFileItemType  Type => _type;
		#endregion
		#region Methods
		private void InitKey()
		{
			// Drops the opening bracket with Substring(1), then applies RemoveLast to the closing
			// end of the header.
			_key = _keyLine.Trim().Substring(1).RemoveLast();
		}

		private void InitName()
		{
			_name = string.Empty;

			// A name is taken only when the line has one or two quoted tokens and does not start
			// with @=. With three or more tokens, or the default-value form, the name stays empty.
			var regItems = Regex.Matches(_nameValueLine, BetweenQuotesRegex).Cast<Match>().Select(x => x.Value).ToList();
			//Skip if there was no name
			if (regItems.IsNotEmpty() && regItems.Count <= 2 && !_nameValueLine.StartsWith("@="))
			{
				_name = regItems.First().Substring(1);
				_name = _name.Remove(_name.Length - 1);
				// A quoted @ also stands for the default value and maps to an empty name.
				_name = EmptyRegistryName.Equals(_name) ? string.Empty : _name;

				_name = _name.Replace("\\\\", "\\");
				_name = _name.Replace("\\\"", "\"");
			}
		}

		private void InitTypeAndValue()
		{
			_value = string.Empty;

			// Exactly two quoted tokens, or @= followed by one token, mean a plain string value.
			// It is taken from the last token and unescaped the same way as the name.
			var regItems = Regex.Matches(_nameValueLine, BetweenQuotesRegex).Cast<Match>().Select(x => x.Value).ToList();
			//Skip if there was no value
			if ((regItems.IsNotEmpty() && regItems.Count == 2) ||
			    (_nameValueLine.StartsWith("@=") && regItems.Count == 1))
			{
				_value = regItems.Last().Substring(1);
				_value = _value.Remove(_value.Length - 1);

				_value = _value.Replace("\\\\", "\\");
				_value = _value.Replace("\\\"", "\"");
				_value = _value.Replace("\\\"", "\"");
				_type = RegImportFileItemType.String;
			}
			else if (regItems.IsNotEmpty() || (_nameValueLine.StartsWith("@=")))
			{
				// Otherwise the raw text after @=, or after the first token and its equals sign,
				// is typed by its prefix, and an unknown prefix stays String. If neither branch
				// applies, the value is empty and the type stays at its default, String.
				if (_nameValueLine.StartsWith("@="))
				{
					_type = RegImportFileItemType.String;
					_value = _nameValueLine.Substring(2);
				}
				else if (regItems.IsNotEmpty())
				{
					_type = RegImportFileItemType.String;
					_value = _nameValueLine.Substring((regItems.First() + NameValueSeparator).Length);
				}

				if (_value.StartsWith("dword:"))
				{
					_type = RegImportFileItemType.DWord;
					// The dword digits are read as hexadecimal and stored as a decimal string, so
					// dword:0000001f becomes 31.
					_value = int.Parse(_value.Substring("dword:".Length), System.Globalization.NumberStyles.HexNumber).ToString();
				}
				else if (_value.StartsWith("hex:"))
				{
					_type = RegImportFileItemType.Binary;
					// Whitespace, commas and continuation backslashes are removed, leaving only
					// hex digits, so hex:01,00,\ 02 becomes 010002.
					_value = _value.Substring("hex:".Length).Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace(",", string.Empty).Replace("\\", string.Empty);
				}
				else if (_value.StartsWith("hex(b):"))
				{
					_type = RegImportFileItemType.QWord;
					_value = _value.Substring("hex(b):".Length).Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace(",", string.Empty).Replace("\\", string.Empty);
				}
				else if (_value.StartsWith("hex(7):"))
				{
					_type = RegImportFileItemType.MultiString;
					// An empty hex(7): list gives an empty value. Otherwise the digits are
					// stripped the same way and passed to FromHexString.
					if (_value.Equals("hex(7):"))
					{
						_value = string.Empty;
					}
					else
					{
						_value = _value.Substring("hex(7):".Length).Replace(Environment.NewLine, string.Empty).Replace(",",string.Empty).RemoveWhitespace().Replace("\\", string.Empty).FromHexString();
						if (_value.IsEmpty())
						{
							_value = string.Empty;
						}
					}
				}
				else if (_value.StartsWith("hex(2):"))
				{
					_type = RegImportFileItemType.ExpandString;
					if (_value.Equals("hex(2):"))
					{
						_value = string.Empty;
					}
					else
					{
						// Uses the same stripping and decoding as hex(7), then applies RemoveLast
						// to the decoded text.
						_value = _value.Substring("hex(2):".Length).Replace(Environment.NewLine, string.Empty).Replace(",",string.Empty).RemoveWhitespace().Replace("\\", string.Empty).FromHexString().RemoveLast();
					}
				}
			}
		}
		#endregion
	}
}
