/*
 * Holds one match's text and its zero-based start index.
 */
namespace SelraTix.Services.Search
{
	public class SearchMatch
	{
		public SearchMatch(string value, int index)
		{
			Value = value;
			Index = index;
		}

		public string Value { get; private set; }
		public int Index { get; private set; }
	}
}
