/*
 * Search option values are powers of two, so they can be OR-combined; Default sets none.
 */
namespace SelraTix.Services.Search
{
	public enum SearchOptions
	{
		Default = 0,
		MatchCase = 1,
		ExactWords = 2,
		Regex = 4
	}
}
