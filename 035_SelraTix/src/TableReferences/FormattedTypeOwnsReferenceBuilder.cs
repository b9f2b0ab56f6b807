/*
 * Finds every string cell in the database whose text contains a bracketed reference to the
 * selected row, such as "[#App.exe]" for a File row or "[MYPROP]" for a Property row. Build first
 * turns the row into one or more bracketed owner values, then looks them up in an index that maps
 * each bracketed fragment to the cells containing it. That index is built on the first call that
 * gets past the owner check and is then reused. Results are cached per table name and primary key
 * in a second multimap, so repeated selections of the same row skip the scan.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SelraTix.Commons;
using SelraTix.Database;

namespace SelraTix.TableReferences
{
    internal class FormattedTypeOwnsReferenceBuilder : IMsiTableReferenceBuilder
    {
        #region Attribute(s)

        /// <summary>
        /// Keyed by BuildCacheKey; PutKeyOnly records a row that yielded no references.
        /// </summary>
        private readonly MultiMap<string, TrackedReference> _referenceCache = new MultiMap<string, TrackedReference>();
        /// <summary>
        /// Maps each bracketed fragment, brackets included, to every cell holding it; a cell with
        /// two fragments is stored under both keys.
        /// </summary>
        private readonly MultiMap<string, MsiDataObject> _formattedValueCache = new MultiMap<string, MsiDataObject>();

        #endregion
        
        public IEnumerable<TrackedReference> Build(MsiDataRow selectedRow)
        {
            var cacheKey = BuildCacheKey(selectedRow);
            var cachedReferences = _referenceCache[cacheKey];
            // A cached entry counts as a hit only when it holds references, so rows cached with no
            // references are evaluated again.
            if (cachedReferences.IsNotEmpty())
            {
                return cachedReferences;
            }
            
            var result = new List<TrackedReference>();
            var referenceOwnerCollection = ConstructFormattedReferenceOwner(selectedRow);
            // Only Property, Directory, File and Component rows with a non-empty key column
            // produce owners.
            if (referenceOwnerCollection.IsEmpty())
            {
                _referenceCache.PutKeyOnly(cacheKey);
                return result;
            }

            // The index is filled once, from the database of the row that first reaches this
            // point, and this class never rebuilds it.
            if (_formattedValueCache.IsEmpty())
            {
                var allTables = selectedRow.Table.Database.Tables;
                foreach (var table in allTables)
                {
                    // Only string-typed columns can hold formatted text, so other columns are
                    // skipped.
                    var stringColumns = table.Columns.Where(x => x.DataType == typeof(string));
                    foreach (var column in stringColumns)
                    {
                        var rowObjects = table.Rows.Select(x => x[column.ColumnName]);
                        foreach (var rowObject in rowObjects)
                        {
                            // Extract all referenced values from the session database
                            var formattedValueMatches = Regex.Matches(rowObject.ValueAsString(), @"\[(.*?)\]").Cast<Match>();
                            foreach (var match in formattedValueMatches)
                            {
                                // match.Value keeps the brackets, so keys compare directly with
                                // FormattedReferenceOwner.Value; the lazy pattern stops at the
                                // first closing bracket.
                                _formattedValueCache.Put(match.Value, rowObject);
                            }
                        }
                    }
                }
            }
            
            foreach (var referenceOwner in referenceOwnerCollection)
            {
                var matchedValues = _formattedValueCache[referenceOwner.Value];
                if (!matchedValues.IsEmpty())
                {
                    foreach (var matchedDataObject in matchedValues)
                    {
                        // The reference points at the row containing the formatted text and the
                        // column it was found in.
                        var reference = CreateReference(referenceOwner, matchedDataObject.Row, matchedDataObject.Column);
                        result.Add(reference);
                    }
                }
            }

            if (result.IsNotEmpty())
            {
                result.ForEach(reference => _referenceCache.Put(cacheKey, reference));
            }
            else
            {
                _referenceCache.PutKeyOnly(cacheKey);
            }

            return result;
        }

        /// <summary>
        /// Chooses the key column by table name and the prefixes that the formatted syntax puts
        /// before it. For a File row keyed "App.exe" the owners are "[#App.exe]" and "[!App.exe]";
        /// for a Property row "INSTALLDIR" it is just "[INSTALLDIR]".
        /// </summary>
        private IEnumerable<FormattedReferenceOwner> ConstructFormattedReferenceOwner(MsiDataRow row)
        {
            var columnName = string.Empty;
            var prefixList = new List<string>();
            var resultList = new List<FormattedReferenceOwner>();
            
            if ("Property".Equals(row.Table.TableName))
            {
                columnName = "Property";
            }
            else if ("Directory".Equals(row.Table.TableName))
            {
                columnName = "Directory";
            }
            else if ("File".Equals(row.Table.TableName))
            {
                columnName = "File";
                prefixList.Add("#");
                prefixList.Add("!");
            }
            else if ("Component".Equals(row.Table.TableName))
            {
                columnName = "Component";
                prefixList.Add("$");
            }
            
            if (columnName.IsNotEmpty() && row[columnName].ValueAsString().IsNotEmpty())
            {
                if (prefixList.IsEmpty())
                {
                    resultList.Add(new FormattedReferenceOwner(row, columnName, string.Empty));
                }
                else
                {
                    foreach (var prefix in prefixList)
                    {
                        resultList.Add(new FormattedReferenceOwner(row, columnName, prefix));
                    }
                }
            }

            return resultList;
        }
        
        /// <summary>
        /// Key is the whole text of the matching cell rather than that row's primary key;
        /// int.MaxValue places these after the owned-by references when results are sorted
        /// ascending.
        /// </summary>
        private TrackedReference CreateReference(FormattedReferenceOwner referenceOwner, MsiDataRow row, MsiDataColumn column)
        {
            var reference = new TrackedReference
            {
                Type = "ArrowDown",
                TableName = row.Table.TableName,
                Key = row[column.ColumnName].ValueAsString(),
                Reference = "Formatted",
                ReferencedRow = row,
                DisplayPriority = int.MaxValue
            };

            var formattedTypeReference = new FormattedTypeReference()
            {
                Column = column.ColumnName,
                ReferencedColumn = referenceOwner.Column,
                FormattedValue = referenceOwner.Value
            };
            reference.FormattedTypeReference = formattedTypeReference;

            return reference;
        }

        /// <summary>
        /// Joins table name and primary key with an underscore, so rows of different tables with
        /// equal keys get separate entries.
        /// </summary>
        private string BuildCacheKey(MsiDataRow row)
        {
            return $"{row.Table.TableName}_{row.PrimaryKey}";
        }

        /// <summary>
        /// Holds one bracketed search value for a row, built from its key column and an optional
        /// prefix.
        /// </summary>
        private class FormattedReferenceOwner
        {
            public FormattedReferenceOwner(MsiDataRow row, string column, string prefix)
            {
                Row = row;
                Column = column;
                Prefix = prefix;
                Value = "[" + prefix + row[column].ValueAsString() + "]";
            }

            public MsiDataRow Row { get; }

            public string Column { get; }

            public string Prefix { get; }

            public string Value { get; }
        }
    }
}
