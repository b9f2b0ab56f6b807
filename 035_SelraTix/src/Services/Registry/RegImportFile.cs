/*
 * Collects the parsed items of one registry import file, with two flags telling whether any item's
 * key lies under HKLM\SOFTWARE (64-bit) or under its WOW6432NODE branch (32-bit). AddItem can only
 * turn a flag on, while the setters can overwrite it either way.
 */
using System.Collections.Generic;
using SelraTix.Commons;

namespace SelraTix.Services.Registry
{
	public class RegImportFile
	{
		private string _fileName;
		private ICollection<RegImportFileItem> _items;

		public RegImportFile(string fileName)
		{
			_fileName = fileName;
			_items = new List<RegImportFileItem>();
		}

		public bool Has64BitPaths { get; private set; }
		public bool Has32BitPaths { get; private set; }

		public string FileName
		{
			get { return _fileName; }
		}

		public IEnumerable<RegImportFileItem> Items
		{
			get { return _items.AsReadOnly(); }
		}

		public void AddItem(RegImportFileItem item)
		{
			_items.Add(item);
			Has64BitPaths = Has64BitPaths || item.Has64BitPath;
			Has32BitPaths = Has32BitPaths || item.Has32BitPath;
		}

		public void SetHas64BitPath(bool value = true)
		{
			Has64BitPaths = value;
		}

		public void SetHas32BitPath(bool value = true)
		{
			Has32BitPaths = value;
		}
	}
}
