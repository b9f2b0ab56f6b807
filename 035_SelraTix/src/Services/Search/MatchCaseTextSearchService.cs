/*
 * Reuses the inherited substring search with ordinal, case-sensitive comparison.
 */
using System;

namespace SelraTix.Services.Search
{
	public class MatchCaseTextSearchService : IgnoreCaseTextSearchService
	{
		protected override StringComparison GetSearchOptions()
		{
			return StringComparison.Ordinal;
		}
	}
}
