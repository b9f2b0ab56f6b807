using System.Collections.Generic;

using SelraTix.Database;
using SelraTix.Services.Search;

namespace SelraTix.Models;

/// <summary>
/// Model bundling collection of search results for a row in a
/// wrapped <see cref="TableEditorTable" /> .
/// </summary>
public class TableSearchMatch
{
	/// <summary>
	/// Initializes a new instance of the <see cref="TableSearchMatch" /> class.
	/// </summary>
	/// <param name="tableName">Associated table name.</param>
	/// <param name="primaryKey">The primary key of the associated row.</param>
	/// <param name="columnName">Name of the column containing matches.</param>
	/// <param name="textContainigMatch">The text containig matches.</param>
	/// <param name="matches">A collection of <see cref="SearchMatch" /> instances.</param>
	public TableSearchMatch(
		string tableName,
		MsiDataRowPrimaryKey primaryKey,
		string columnName,
		string textContainigMatch,
		ICollection<SearchMatch> matches)
	{
		// The values are stored as given, and the match collection is neither copied nor checked
		// for null.
		TableName = tableName;
		PrimaryKey = primaryKey;
		ColumnName = columnName;
		TextContainigMatch = textContainigMatch;
		Matches = matches;
	}

	/// <summary>
	/// Gets the name of the table.
	/// </summary>
	/// <value>The name of the table.</value>
	public string TableName { get; }

	/// <summary>
	/// Gets the primary key.
	/// </summary>
	/// <value>The primary key.</value>
	public MsiDataRowPrimaryKey PrimaryKey { get; }

	/// <summary>
	/// Gets the name of the column.
	/// </summary>
	/// <value>The name of the column.</value>
	public string ColumnName { get; }

	/// <summary>
	/// Gets the text containig matches.
	/// </summary>
	/// <value>The text containig matches.</value>
	public string TextContainigMatch { get; }

	/// <summary>
	/// Gets the matches.
	/// </summary>
	/// <value>The matches.</value>
	public ICollection<SearchMatch> Matches { get; }
}
