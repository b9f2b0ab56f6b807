/*
 * Resolves a file expression (one prefix character, then a File key) to its File table row. Its
 * text is that file's target path from the directory tree, returned as is with no separator
 * appended. Unknown keys give empty text and a null row.
 */
using System.Linq;

using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.UI.FileEditor;

namespace SelraTix.Services
{
    public class FileExpressionResolver : IFormattedExpressionResolver
    {
        public MsiDataRow? ResolveRow(string valueWithPrefix)
        {
            return FindFileRow(valueWithPrefix);
        }

        public string ResolveText(string valueWithPrefix)
        {
            MsiDataRow? msiRow = FindFileRow(valueWithPrefix);
            if (msiRow == null)
            {
                return string.Empty;
            }

            // Unlike the component and directory resolvers, no trailing backslash is added here.
            string? targetPath = DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetMsiTargetPath(msiRow);
            return targetPath.SafeToString();
        }



        private MsiDataRow? FindFileRow(string valueWithPrefix)
        {
            string valueWithoutPrefix = valueWithPrefix.Substring(1);
            // The ?. after `GetDatabase()` turns a missing database, as well as a missing File
            // table, into a null row.
            return MsiDatabaseManager.GetDatabase()?
                                     .FindTable("File")?.FindRows()
                                                       .Where("File", valueWithoutPrefix)
                                                       .GetSingleResult();
        }
    }
}
