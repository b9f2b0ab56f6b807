/*
 * Resolves a component expression (one prefix character, then a Component key) to its Component
 * table row. Its text is that component's target path from the file editor's directory tree. The
 * path gets a trailing backslash unless it ends with "]", and an unknown component gives empty
 * text and a null row.
 */
using System.Linq;

using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.UI.FileEditor;

namespace SelraTix.Services
{
    public class ComponentExpressionResolver : IFormattedExpressionResolver
    {
        public MsiDataRow? ResolveRow(string valueWithPrefix)
        {
            return FindComponentRow(valueWithPrefix);
        }



        public string ResolveText(string valueWithPrefix)
        {
            MsiDataRow? msiRow = FindComponentRow(valueWithPrefix);
            if (msiRow != null)
            {
                string targetPath = DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetMsiTargetPath(msiRow).SafeToString();
                if (targetPath.IsNotEmpty())
                {                    
                    if (targetPath.EndsWith("]"))
                    {
                        // due to many component rows may be stored in the same compound directories target path ends with (offset) "]" 
                        return targetPath;
                    }
                    // For example, a target path of C:\App yields C:\App\, ready to have a file
                    // name appended.
                    return targetPath + "\\";
                }
            }
            return string.Empty;
        }



        private MsiDataRow? FindComponentRow(string valueWithPrefix)
        {            
            // Drops the prefix character that selected this resolver, so "$MyComp" looks up the
            // key "MyComp"; an empty string would make Substring throw.
            string valueWithoutPrefix = valueWithPrefix.Substring(1);
            // A database with no Component table yields null through the ?. operator.
            return MsiDatabaseManager.GetDatabase()
                  .FindTable("Component")?.FindRows()
                                          .Where("Component", valueWithoutPrefix)
                                          .GetSingleResult();
        }
    }
}
