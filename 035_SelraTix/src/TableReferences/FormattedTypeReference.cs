/*
 * Collects references from a selected MSI table row to the rows that its formatted text values
 * point at. Build scans the row's string columns for values that contain both square brackets. It
 * hands each such value to FormattedTypeParsingService to find the rows it names, and wraps every
 * row found in a TrackedReference tagged "Formatted". The reference key is read from the found
 * row's column whose name matches its table, for the Property, Directory, File and Component
 * tables.
 */
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Services;

namespace SelraTix.TableReferences
{
    public class FormattedTypeReference
    {
        public string Column { get; set; }
        public string ReferencedColumn { get; set; }
        public string FormattedValue { get; set; }
    }

    class FormattedTypeOwnedByReferenceBuilder : IMsiTableReferenceBuilder
    {
        public IEnumerable<TrackedReference> Build(MsiDataRow selectedRow)
        {
            var references = new List<TrackedReference>();

            var valuesWithFormattedType = GetValuesWithFormattedType(selectedRow);
            foreach (var value in valuesWithFormattedType)
            {
                // The parsing service is looked up again for each candidate value, and a value
                // whose brackets match no rows adds no reference.
                var parsed = DependencyManager.Find<FormattedTypeParsingService>().FindRows(value);
                foreach(var row in parsed)
                {
                    references.Add(CreateReference(row));
                }
            }

            return references;
        }

        private IEnumerable<string> GetValuesWithFormattedType(MsiDataRow selectedRow)
        {
            var values = new List<string>();
            var stringColumns = selectedRow.Table.Columns.Where(x => x.DataType == typeof(string));
            foreach (var stringColumn in stringColumns)
            {
                var value = selectedRow[stringColumn.ColumnName].ValueAsString();
                // Only the presence of both brackets is tested, not their order or pairing. So
                // "[INSTALLDIR]bin" and also "a]b[c" pass, while "plain text" is skipped.
                if (value.IsNotEmpty() && value.Contains("[") && value.Contains("]"))
                {
                    values.Add(value);
                }
            }

            return values;
        }

        private TrackedReference CreateReference(MsiDataRow referencedRow)
        {
            var reference = new TrackedReference();

            reference.Type = "ArrowUp";
            reference.TableName = referencedRow.Table.TableName;
            reference.Key = CreateKey(referencedRow);
            reference.Reference = "Formatted";
            reference.ReferencedRow = referencedRow;
            // int.MinValue is the lowest value an int display priority can take.
            reference.DisplayPriority = int.MinValue;

            return reference;
        }

        private string CreateKey(MsiDataRow referencedRow)
        {
            string key = string.Empty;
            
            // For these four tables the key column shares the table's name, so a row of table
            // "File" yields the value of its own "File" column.
            if ("Property".Equals(referencedRow.Table.TableName))
            {
                key = "Property";
            }
            else if ("Directory".Equals(referencedRow.Table.TableName))
            {
                key = "Directory";
            }
            else if ("File".Equals(referencedRow.Table.TableName))
            {
                key = "File";
            }
            else if ("Component".Equals(referencedRow.Table.TableName))
            {
                key = "Component";
            }
            
            return referencedRow[key].ValueAsString();
        }
    }
}
