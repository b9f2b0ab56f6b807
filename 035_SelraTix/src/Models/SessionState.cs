/*
 * Enumerations for session states (normal, modified, added, deleted) and for sort direction.
 */
namespace SelraTix.Models
{
	public enum SessionStateEnum
	{
		Normal = 1,
		Modified = 2,
		Added = 3,
		Deleted = 4
	}

	public enum SortDirection
	{
		None = 0,
		Ascending = 1,
		Descending = 2
	}
}
