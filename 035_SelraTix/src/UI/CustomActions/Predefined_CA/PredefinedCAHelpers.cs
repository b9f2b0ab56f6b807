/*
 * Turns a "[#Key]" file reference into that file's target path for display. It looks up Key in the
 * File table and asks DirectoryTree for the path, returning null for other text, a missing table
 * or an unknown key.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.UI.FileEditor;
using System.Linq;

namespace SelraTix.UI.CustomActions.Predefined_CA {
    public static class PredefinedCAHelpers {
        public static string ResolveDisplayValue(string value) {
            if (value.IsEmpty() || !value.StartsWith("[#")) return null;
            var fileTable = MsiDatabaseManager.GetDatabase().FindTable(FileManager.TableName);
            if (fileTable == null) return null;
            // TrimStart removes any leading run of '[' and '#' characters, not only the exact "[#"
            // prefix.
            var fileKey = value.TrimStart("[#".ToCharArray()).TrimEnd(']');

            var file = fileTable.FindRows().Where(FileManager.FileColumnName, fileKey).GetSingleResult();
            if (file == null) return null;
            return DependencyManager.Find<DirectoryTree>().GetMsiTargetPath(file);
        }
    }
}
