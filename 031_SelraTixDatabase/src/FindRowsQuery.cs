/*
 * Fluent row query over one table's row list. Where calls collect column and value criteria, or
 * set an explicit primary key. Search then picks one strategy: the explicit key, a direct key
 * lookup when the criteria name exactly the key columns, or an index lookup with a fallback to a
 * linear scan. Results come back as the first match, a materialized list, or a lazy sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
namespace SelraTix.Database
{
	public class FindRowsQuery
	{
		/// <summary>
		/// One criterion; the value is kept as a string because rows are compared through
		/// ValueAsString.
		/// </summary>
		private class MsiDataRowSearchParams
		{
			public string Column
			{
				get;
			}

			public string Value
			{
				get;
			}

			public MsiDataRowSearchParams(string column, string value)
			{
				Column = column;
				Value = value;
			}
		}

		private readonly MsiDataRowList _rows;

		private readonly IList<MsiDataRowSearchParams> _searchParams;

		private MsiDataRowPrimaryKey _primaryKey;

		private bool _onlyIndexedSearch;

		private bool _ignoreCase;

		internal FindRowsQuery(MsiDataRowList rows)
		{
			_rows = rows;
			_searchParams = new List<MsiDataRowSearchParams>();
		}

		public FindRowsQuery Where(string column, object value)
		{
			_searchParams.Add(new MsiDataRowSearchParams(column, value.SafeToString()));
			return this;
		}

		public FindRowsQuery Where(MsiDataRowPrimaryKey primaryKey)
		{
			// An explicit key takes precedence, and every column criterion is ignored.
			_primaryKey = primaryKey;
			return this;
		}

		public FindRowsQuery OnlyIndexedSearch()
		{
			// Turns off the linear-scan fallback when the index lookup finds nothing.
			_onlyIndexedSearch = true;
			return this;
		}

		public FindRowsQuery IgnoreCase()
		{
			_ignoreCase = true;
			return this;
		}

		public MsiDataRow GetSingleResult()
		{
			// Returns null when nothing matches.
			return Search().FirstOrDefault();
		}

		public ICollection<MsiDataRow> GetResultList()
		{
			return Search().ToList();
		}

		public IEnumerable<MsiDataRow> LinqResultList()
		{
			return Search();
		}

		private IEnumerable<MsiDataRow> Search()
		{
			if (_primaryKey != null)
			{
				return _rows[_primaryKey].ToSingletonList();
			}
			List<string> primaryKeyColumnNames = (from x in _rows.Table.Columns
				where x.IsPrimaryKey
				select x.ColumnName).ToList();
			// When the criteria name exactly the key columns, the row is fetched by key directly
			// and IgnoreCase has no effect. Key values are taken in the table's key column order.
			if (primaryKeyColumnNames.Count == _searchParams.Count && primaryKeyColumnNames.Except(_searchParams.Select((MsiDataRowSearchParams x) => x.Column)).Count() == 0)
			{
				MsiDataRowPrimaryKey primaryKey = new MsiDataRowPrimaryKey(primaryKeyColumnNames.Select((string c) => _searchParams.First((MsiDataRowSearchParams x) => x.Column == c).Value).ToArray());
				return _rows[primaryKey].ToSingletonList();
			}
			IEnumerable<MsiDataRow> scannedRows = _rows.Values.AsEnumerable();
			MsiDataRowIndex.MsiDataRowIndexBuilder msiDataRowIndexBuilder = MsiDataRowIndex.Create();
			// Each criterion adds a lazy filter to the scan and an entry to the index. The scan
			// does not run unless it is used and enumerated.
			foreach (MsiDataRowSearchParams searchParam in _searchParams)
			{
				if (_ignoreCase)
				{
					scannedRows = scannedRows.Where((MsiDataRow row) => row[searchParam.Column].ValueAsString().Equals(searchParam.Value, StringComparison.OrdinalIgnoreCase));
				}
				else
				{
					scannedRows = scannedRows.Where((MsiDataRow row) => row[searchParam.Column].ValueAsString().Equals(searchParam.Value));
				}
				msiDataRowIndexBuilder.Add(searchParam.Column, searchParam.Value);
			}
			IEnumerable<MsiDataRow> foundRows = _rows.FindRowsByIndex(msiDataRowIndexBuilder.Build()).AsEnumerable();
			// Only the scan honours IgnoreCase; the index lookup uses the values exactly as given.
			if (foundRows.IsEmpty() && !_onlyIndexedSearch)
			{
				foundRows = scannedRows;
			}
			return foundRows;
		}
	}
}
