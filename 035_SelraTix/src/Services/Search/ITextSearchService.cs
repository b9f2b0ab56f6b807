/*
 * Contract that returns the matches of a search string within a text.
 */
using System.Collections.Generic;

namespace SelraTix.Services.Search
{
	public interface ITextSearchService
	{
		ICollection<SearchMatch> Search(string text, string textToFind);
	}
}
