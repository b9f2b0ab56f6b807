/*
 * Formats a Registry row as root\key\name, adding " : value" when the Value cell is non-empty. The
 * root code is turned into its short name through RegRootValuesShort. Rows from other tables, or
 * tables lacking Root or Key, give an empty string.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Models;
using System.Linq;

namespace SelraTix.Config
{
    public class RegistryPathResolver : IValueResolver<TableEditorRow, string>
    {
        public string Resolve(TableEditorRow inObject)
        {
            if ("Registry".Equals(inObject.Table.TableName) && inObject.Table.HasColumn("Root") && inObject.Table.HasColumn("Key"))
            {
                // The row is fetched again from the open database by its Registry key. If none is
                // found, the result is empty.
                var regRow = MsiDatabaseManager.GetDatabase().FindTable("Registry")?.FindRows().Where("Registry", inObject["Registry"].ValueAsString()).GetSingleResult();

                if (regRow != null)
                {
                    string root = regRow["Root"].ValueAsString();
                    var rootValue = MsiDatabaseConstants.RegRootValuesShort.Where(x => x.Key.Equals(root)).Select(x => x.Value).FirstOrDefault();
                    string key = regRow["Key"].ValueAsString();
                    string name = regRow["Name"].ValueAsString();
                    string value = regRow["Value"].ValueAsString();

                    if (value.IsNotEmpty())
                    {
                        return $"{rootValue}\\{key}\\{name} : {value}";
                    }
                    else
                    {
                        return $"{rootValue}\\{key}\\{name}";
                    }
                }
            }

            return string.Empty;
        }
    }
}
