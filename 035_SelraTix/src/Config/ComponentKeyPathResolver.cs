/*
 * Produces the display text for a Component row's key path, chosen by the key path attribute that
 * the Attributes cell decodes to. A registry key path is shown as root, key, name and optional
 * value, read from the Registry row that the KeyPath cell names. A file key path is shown as the
 * target path computed by the file editor's directory tree. Any other table, attribute or missing
 * data gives an empty string.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.UI.FileEditor;
using System.Linq;

namespace SelraTix.Config
{
    internal class ComponentKeyPathResolver : IValueResolver<TableEditorRow, string>
    {
        public string Resolve(TableEditorRow inObject)
        {
            if ("Component".Equals(inObject.Table.TableName) && inObject.Table.HasColumn("Attributes"))
            {
                var cellValueLookupConfig = DependencyManager.Find<CellValueLookupConfig>();
                AttributeValue attributeValue = cellValueLookupConfig.FindSingleAttributeForGroupAndValue(CellValueLookupConfig.ComponentKeyPathGroup, inObject["Attributes"].Value.ToNullableInt(), "Component", "Attributes");

                // A null attribute, or one matching neither constant, skips both branches and ends
                // at the empty string.
                if (attributeValue != null && attributeValue.Value == CellValueLookupConfig.ComponentRegistryKeyPathValue)
                {
                    var regTable = MsiDatabaseManager.GetDatabase().FindTable("Registry");
                    var regKeyPathValue = inObject["KeyPath"].Value;

                    // All four Registry columns must exist because each is read below; otherwise
                    // the result is empty.
                    if (regTable != null && regKeyPathValue != null && regTable.HasColumn("Root") && regTable.HasColumn("Key") && regTable.HasColumn("Name") && regTable.HasColumn("Value"))
                    {
                        var regRow = regTable?.FindRows().Where("Registry", inObject["KeyPath"].ValueAsString()).GetSingleResult();

                        if (regRow != null)
                        {
                            string root = regRow["Root"].ValueAsString();
                            // The stored Root code is compared as a string against the
                            // RegRootValuesShort keys to get the prefix.
                            var rootValue = MsiDatabaseConstants.RegRootValuesShort.Where(x => x.Key.Equals(root)).Select(x => x.Value).FirstOrDefault();
                            string key = regRow["Key"].ValueAsString();
                            string name = regRow["Name"].ValueAsString();
                            string value = regRow["Value"].ValueAsString();

                            // For example, prefix R, key K, name N and value V give R\K\N : V. An
                            // empty value drops the " : V" suffix.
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
                }
                else if (attributeValue != null && attributeValue.Value == CellValueLookupConfig.ComponenteFileKeyPathValue)
                {
                    var keyLocalPath = inObject["KeyPath"].ValueAsString();

                    // When KeyPath is set, the File row it names is resolved. When it is empty,
                    // the Component row itself is passed to GetMsiTargetPath.
                    if (keyLocalPath.IsNotEmpty())
                    {
                        var fileRow = MsiDatabaseManager.GetDatabase().FindTable("File")?.FindRows().Where("File", keyLocalPath).GetSingleResult();
                        return DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetMsiTargetPath(fileRow);
                    }
                    else
                    {
                        return DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetMsiTargetPath(inObject.DatabaseRow);
                    }
                }
            }

            return string.Empty;
        }
    }
}
