/*
 * Fallback resolver for expressions with no mapped prefix. The name is looked up first as a
 * Property key, then as a Directory key. The text is the property's Value, or for a directory its
 * target path with a trailing backslash unless it ends with "]". A name found in neither table
 * gives empty text and a null row.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.UI.FileEditor;

namespace SelraTix.Services
{
    public class PropertyAndDirectoryExpressionResolver : IFormattedExpressionResolver
    {
        /// <summary>
        /// A name present in both tables resolves to the Property row.
        /// </summary>
        public MsiDataRow? ResolveRow(string valueWithPrefix)
        {
            MsiDataRow? propertyRow = FindPropertyRow(valueWithPrefix);
            if (propertyRow != null)
            {
                return propertyRow;
            }
            MsiDataRow? directoryRow = FindDirectoryRow(valueWithPrefix);
            if (directoryRow != null)
            {
                return directoryRow;
            }
            return null;
        }
        /// <summary>
        /// Uses the same precedence as `ResolveRow`, so the text and the row describe the same
        /// record.
        /// </summary>
        public string ResolveText(string formattedValue)
        {
            MsiDataRow? propertyRow = FindPropertyRow(formattedValue);
            if (propertyRow != null)
            {
                return propertyRow["Value"].ValueAsString();
            }
            MsiDataRow? directoryRow = FindDirectoryRow(formattedValue);
            if (directoryRow != null)
            {
                string? targetPath = DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetMsiTargetPath(directoryRow);
                // `SafeToString` handles a null path here, and the ! below relies on this check
                // having passed.
                if (targetPath.SafeToString().IsNotEmpty())
                {
                    if (targetPath!.EndsWith("]"))
                    {
                        // due to many component rows may be stored in the same compound directories target path ends with (offset) "]" 
                        return targetPath;
                    }
                    return targetPath + "\\";
                }
            }
            return string.Empty;
        }



        /// <summary>
        /// Nothing is stripped: the delegating resolver passes unprefixed names whole, so
        /// "ProductName" is looked up as is.
        /// </summary>
        private MsiDataRow? FindPropertyRow(string valueWithPrefix)
        {
            return MsiDatabaseManager.GetDatabase()
                                     .FindTable("Property")?.FindRows()
                                                           .Where("Property", valueWithPrefix)
                                                           .GetSingleResult();
        }



        /// <summary>
        /// Same lookup against the Directory table, where a missing table yields null.
        /// </summary>
        private MsiDataRow? FindDirectoryRow(string valueWithPrefix)
        {
            return MsiDatabaseManager.GetDatabase()
                                     .FindTable("Directory")?.FindRows()
                                                            .Where("Directory", valueWithPrefix)
                                                            .GetSingleResult();
        }
    }
}
