/*
 * Matches only when the whole text equals the search string, ignoring case. The single result, at
 * index 0, carries the search string as its value.
 */
using System.Collections.Generic;

namespace SelraTix.Services.Search
{
	public class WholeWordIgnoreCaseTextSearchService : IgnoreCaseTextSearchService
	{
		public override ICollection<SearchMatch> Search(string text, string textToFind)
		{
			var result = new List<SearchMatch>();
			if (text.Equals(textToFind, GetSearchOptions()))
			{
				result.Add(new SearchMatch(textToFind, 0));
			}

			return result;
		}
	}
}
