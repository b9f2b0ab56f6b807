/*
 * Returns every non-overlapping occurrence of a substring, compared ordinally and ignoring case,
 * with each hit's own text and index. Subclasses change only GetSearchOptions.
 */
using System;
using System.Collections.Generic;

namespace SelraTix.Services.Search
{
	public class IgnoreCaseTextSearchService : ITextSearchService
	{
		public virtual ICollection<SearchMatch> Search(string text, string textToFind)
		{
			var searchMatches = new List<SearchMatch>();
			if (textToFind == string.Empty)
			{
				return searchMatches;
			}
			int index = text.IndexOf(textToFind, GetSearchOptions());
			while (index != -1)
			{
				string matchValue = text.Substring(index, textToFind.Length);
				searchMatches.Add(new SearchMatch(matchValue, index));
				// Searching resumes after the previous match, so "aa" in "aaaa" is found at 0 and
				// 2, not at 1.
				index = text.IndexOf(textToFind, index + textToFind.Length, GetSearchOptions());
			}

			return searchMatches;
		}

		protected virtual StringComparison GetSearchOptions()
		{
			return StringComparison.OrdinalIgnoreCase;
		}
	}
}
