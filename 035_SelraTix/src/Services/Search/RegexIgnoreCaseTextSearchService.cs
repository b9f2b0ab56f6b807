/*
 * Treats the search string as a regular expression and returns each match's text and index,
 * ignoring case. An invalid pattern makes Regex throw ArgumentException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SelraTix.Services.Search
{
	public class RegexIgnoreCaseTextSearchService : ITextSearchService
	{
		public virtual ICollection<SearchMatch> Search(string text, string textToFind)
		{
			return Regex.Matches(text, textToFind, GetSearchOptions()).Cast<Match>().Select(x => new SearchMatch(x.Value, x.Index)).ToList();
		}

		protected virtual RegexOptions GetSearchOptions()
		{
			return RegexOptions.IgnoreCase;
		}
	}
}
