/*
 * Queries the lookup entries loaded from the CellValueLookup resource, filtering them by edited
 * table and column and by concrete lookup type. FindSingleAttributeForGroupAndValue builds on the
 * attribute filter to decode a bit-flag cell value, and the key path resolvers call it with the
 * constants declared here.
 */
using SelraTix.Commons;
using SelraTix.Commons.Config;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Config
{
    public class CellValueLookupConfig : XmlStoredConfig<CellValueLookupXml>
    {
        /// <summary>
        /// These are the group name and values that the resolvers compare against the attribute
        /// returned by FindSingleAttributeForGroupAndValue.
        /// </summary>
        public const string ComponentKeyPathGroup = "ComponentKeyPathGroup";
        public const int ComponenteFileKeyPathValue = 0;
        public const int ComponentRegistryKeyPathValue = 4;
        public const int ComponenteODBCKeyPathValue = 32;

        public CellValueLookupConfig()
            : base(Resources.CellValueLookup)
        {
        }

        public IEnumerable<BaseCellValueLookup> GetCellValueLookups(string editedTable, string editedColumn)
        {
            // Matches are exact and case-sensitive. ToList takes a fresh snapshot on each call,
            // and AsReadOnly stops callers from changing it.
            return Config.Lookups.Where(x => x.EditedTable.Equals(editedTable) && x.EditedColumn.Equals(editedColumn)).ToList().AsReadOnly();
        }

        public IEnumerable<ExtractableValueLookup> GetExtractableValueLookups(string editedTable, string editedColumn)
        {
            return Config.Lookups.Where(x => x.EditedTable.Equals(editedTable) && x.EditedColumn.Equals(editedColumn)).OfType<ExtractableValueLookup>().ToList().AsReadOnly();
        }

        public IEnumerable<StaticValueLookup> GetStaticValueLookups(string editedTable, string editedColumn)
        {
            return Config.Lookups.Where(x => x.EditedTable.Equals(editedTable) && x.EditedColumn.Equals(editedColumn)).OfType<StaticValueLookup>().ToList().AsReadOnly();
        }

        public IEnumerable<AttributeValueLookup> GetAttributeValueLookups(string editedTable, string editedColumn)
        {
            return Config.Lookups.Where(x => x.EditedTable.Equals(editedTable) && x.EditedColumn.Equals(editedColumn)).OfType<AttributeValueLookup>().ToList().AsReadOnly();
        }

        public AttributeValue FindSingleAttributeForGroupAndValue(string groupName, int? value, string tableName, string columnName)
        {
            var attrLookups = GetAttributeValueLookups(tableName, columnName);

            // A null value, or zero or several attribute lookups for the column, gives null.
            if (value.HasValue && attrLookups.Count() == 1)
            {
                // Higher values are tried first, so the first attribute whose bits are all set in
                // the cell wins. For value 4 with attributes 32, 4 and 0, 32 & 4 is 0 so 32 is
                // skipped and 4 is returned. An attribute of 0 always matches, so for value 1 it
                // is the result.
                foreach (var attribute in attrLookups.First().Attributes.Where(x => groupName.Equals(x.GroupName)).OrderByDescending(x => x.Value))
                {
                    if ((attribute.Value & value.GetValueOrDefault()) == attribute.Value)
                    {
                        return attribute;
                    }
                }
            }

            return null;
        }
    }
}
