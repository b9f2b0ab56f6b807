/*
 * Constant icon keys, type names and keyword separators. The keywords carry leading and trailing
 * spaces so they can be placed directly between names.
 */
namespace SelraTix.TableReferences
{
	public static class TableReferencesConstants
	{
		public const string ArrowUpIcoUri = "ArrowUp";
		public const string ArrowDownIcoUri = "ArrowDown";
		public const string References = " REFERENCES ";
		public const string ReferencedIn = " REFERENCED IN ";
		public const string And = " AND ";
		public const string CustomKeyType = "CustomKey";
		public const string FormattedType = "Formatted";

	}
}
