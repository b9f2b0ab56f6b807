using System;
using System.Collections.Generic;
using System.Linq;

using SelraTix.Database;

namespace SelraTix.Models;

/// <summary>
/// Model bundling collection of search results by table.
/// </summary>
public class TableSearchResult
{
	private IReadOnlyList<TableSearchMatch> tableSearchMatches;
	private IReadOnlyList<TableSearchMatch> writableTableSearchMatches;

	/// <summary>
	/// Initializes a new instance of the <see cref="TableSearchResult" /> class.
	/// </summary>
	/// <param name="tableSearchMatches">A <see cref="IEnumerable{T}" /> of <see cref="TableSearchMatch" /> instances.</param>
	public TableSearchResult(IEnumerable<TableSearchMatch> tableSearchMatches)
	{
		// Both lists are sorted by table name when built and kept as read-only snapshots.
		this.tableSearchMatches = tableSearchMatches.OrderBy(x => x.TableName)
			.ToList()
			.AsReadOnly();
		// System tables are excluded from the writable list, so edits only target non-system
		// tables.
		writableTableSearchMatches = tableSearchMatches.OrderBy(x => x.TableName)
			.Where(x => !MsiDatabaseConstants.SystemTables.Contains(x.TableName))
			.ToList()
			.AsReadOnly();
	}

	/// <summary>
	/// Gets the table search matches.
	/// </summary>
	public IReadOnlyList<TableSearchMatch> TableSearchMatches => tableSearchMatches;

	/// <summary>
	/// Gets the table search matches only from non-system tables.
	/// </summary>
	public IReadOnlyList<TableSearchMatch> WritableTableSearchMatches =>
		writableTableSearchMatches;
}
