/*
 * Matches rows by the ProductVersion property, in either direction of a link to the Property
 * table. In the first direction the selected row is in Property. Only its ProductVersion row
 * counts, and the result is every referenced row whose referenced column holds the same version.
 * In the second direction Property is the referenced table. The ProductVersion row is returned
 * only if the selected value equals it. Any other table pair, or a value that does not parse,
 * gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Database.Config
{
    internal class ProductVersionMatcher : IReferenceMatcher
    {
        public ICollection<MsiDataRow> Match(MsiDataRow selectedRow, string selectedColumn,
                                              MsiDataTable referencedTable, string referencedColumn)
        {
            if ("Property".Equals(selectedRow.Table.TableName))
            {
                // Other property rows never link, whatever their value.
                var property = selectedRow["Property"].ValueAsString();

                if (!"ProductVersion".Equals(property))
                {
                    return new List<MsiDataRow>();
                }

                Version productVersion;
                // Values are compared as System.Version, not as text, so "1.2.0" and "01.2.0" both
                // parse to 1.2.0 and match.
                if (!Version.TryParse(selectedRow[selectedColumn].ValueAsString(), out productVersion))
                {
                    return new List<MsiDataRow>();
                }

                return referencedTable.Rows.Where(row =>
                {
                    Version refVersion;
                    if (!Version.TryParse(row[referencedColumn].ValueAsString(), out refVersion))
                    {
                        return false;
                    }

                    // Version.Equals compares every part, including unset ones, so "1.2" (Build
                    // -1) does not equal "1.2.0" (Build 0).
                    return productVersion.Equals(refVersion);
                }).ToList();
            }
            else if ("Property".Equals(referencedTable.TableName))
            {
                // The version is read from the Value column of this row, not from
                // referencedColumn.
                var propertyRow = referencedTable.FindRows().Where("Property", @"ProductVersion").GetSingleResult();
                if (propertyRow == null)
                {
                    return new List<MsiDataRow>();
                }

                Version propertyVersion;
                if (!Version.TryParse(propertyRow["Value"].ValueAsString(), out propertyVersion))
                {
                    return new List<MsiDataRow>();
                }

                Version version;
                if (!Version.TryParse(selectedRow[selectedColumn].ValueAsString(), out version))
                {
                    return new List<MsiDataRow>();
                }

                if (!version.Equals(propertyVersion))
                {
                    return new List<MsiDataRow>();
                }

                // At most one row is returned: the ProductVersion row itself.
                return new List<MsiDataRow>(1) {propertyRow};
            }
            else
            {
                return new List<MsiDataRow>();
            }
        }
    }
}
