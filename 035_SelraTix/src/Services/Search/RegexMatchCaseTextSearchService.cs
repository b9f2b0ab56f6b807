/*
 * Reuses the inherited regular-expression search with no options, so case matters.
 */
using System.Text.RegularExpressions;

namespace SelraTix.Services.Search
{
	public class RegexMatchCaseTextSearchService : RegexIgnoreCaseTextSearchService
	{
		protected override RegexOptions GetSearchOptions()
		{
			return RegexOptions.None;
		}
	}
}
