/*
 * Reports whether a Component row's Attributes cell decodes to the registry key path attribute,
 * using CellValueLookupConfig. Rows from other tables, tables without Attributes, and cells that
 * no attribute matches all give false.
 */
using SelraTix.Commons;
using SelraTix.Database;
using System;

namespace SelraTix.Config
{
    public class RegistriesUnderComponentSelectedResolver : IValueResolver<MsiDataRow, bool>
    {
        public bool Resolve(MsiDataRow inObject)
        {
            if ("Component".Equals(inObject.Table.TableName) && inObject.Table.HasColumn("Attributes"))
            {
                var cellValueLookupConfig = DependencyManager.Find<CellValueLookupConfig>();
                // A null Attributes cell yields no attribute, and so false.
                AttributeValue attributeValue = cellValueLookupConfig.FindSingleAttributeForGroupAndValue(CellValueLookupConfig.ComponentKeyPathGroup, inObject["Attributes"].Value.ToNullableInt(), "Component", "Attributes");

                if (attributeValue == null)
                {
                    return false;
                }

                return attributeValue.Value == CellValueLookupConfig.ComponentRegistryKeyPathValue;
            }

            return false;
        }
    }
}
