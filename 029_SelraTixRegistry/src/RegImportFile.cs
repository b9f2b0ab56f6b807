/*
 * Turns a registry export text file into a flat list of entries, each pairing a bracketed key line
 * with one name/value line. Read makes one pass over the file and tracks three things: the current
 * key, a buffer for values that run over several lines, and whether the current key has yielded an
 * entry yet.
 */
using System.Collections.Generic;
using System.IO;

using SelraTix.Commons;

namespace SelraTix.Registry
{
	/// <summary>
	/// REG_SZ  		"StringValue"="Text"
	/// REG_DWORD		"DwordValue"=dword:00000000
	/// REG_QWORD		"QwordValue"=hex(b):00,00,00,00,00,00,00,00
	/// REG_EXPAND_SZ  	"ExpandStringValue"=hex(2):25,00,55,00,43,00,25,00,5c,00,74,00,65,00,73,00,74,00,2e,00,65,00,78,00,65,00,00,00
	/// REG_MULTI_SZ  	"MultiStringValue"=hex(7):4c,00,69,00,6e,00,65,00,20,00,32,00,5c,00,00,00,4c,00,69,00,6e,00,65,00,20,00,33,00,00,00,00,00
	/// REG_BINARY		"BinaryValue"=hex:01,00,00,00,00,00,00,01
	/// </summary>
	public class RegImportFile
	{
		#region Constructor/Destructor
		private RegImportFile(string fileName)
		{
			_fileName = fileName;
			_items = new List<RegImportFileItem>();
		}
		#endregion

		#region Fields
		private readonly string _fileName;
		private readonly ICollection<RegImportFileItem> _items;
		#endregion

		#region Properties
		public string FileName => _fileName;

		public IEnumerable<RegImportFileItem> Items => _items.AsReadOnly();
		#endregion

		#region Methods
		public static RegImportFile Read(string filePath)
		{
			var result = new RegImportFile(filePath);

			// Lines before the first bracketed key, such as a file header, are ignored because
			// keyLine is still empty.
			var keyLine = string.Empty;
			var valueLine = string.Empty;
			var keyHasValues = false;
			foreach (var line in File.ReadLines(filePath))
			{
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					// A key that has no values still gets a placeholder entry named
					// REPLACEEMPTYKEY with an empty string, so the key itself is kept.
					if (!keyHasValues && keyLine.IsNotEmpty())
					{
						result.AddItem(new RegImportFileItem(keyLine, "\"REPLACEEMPTYKEY\"=\"\""));
					}
					keyLine = line;
					keyHasValues = false;
					continue;
				}

				if (keyLine.IsNotEmpty())
				{
					// A line ending in a backslash continues the value, and it stays in the buffer
					// with its backslash. Blank lines add nothing. For example, hex:01,\ followed
					// by 02 gives hex:01,\02, which the item parser reduces to 0102.
					valueLine += line;
					if (!valueLine.TrimEnd().EndsWith("\\") && valueLine.Trim().IsNotEmpty())
					{
						result.AddItem(new RegImportFileItem(keyLine, valueLine.Trim()));
						valueLine = string.Empty;
						keyHasValues = true;
					}
				}
			}
			// After the loop, the last key gets the same placeholder check.
			if (!keyHasValues && keyLine.IsNotEmpty())
			{
				result.AddItem(new RegImportFileItem(keyLine, "\"REPLACEEMPTYKEY\"=\"\""));
			}

			return result;
		}
		public void AddItem(RegImportFileItem item)
		{
			_items.Add(item);
		}
		#endregion
	}
}
