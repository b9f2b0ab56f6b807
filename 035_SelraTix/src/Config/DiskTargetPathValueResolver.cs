/*
 * Gives a row's disk target path, as computed by the file editor's directory tree from the
 * underlying database row.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.UI.FileEditor;

namespace SelraTix.Config
{
    public class DiskTargetPathValueResolver : IValueResolver<TableEditorRow, string>
    {
        public string Resolve(TableEditorRow inObject)
        {
            return DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetDiskTargetPath(inObject.DatabaseRow);
        }
    }
}
