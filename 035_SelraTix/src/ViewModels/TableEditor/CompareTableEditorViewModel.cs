/*
 * Opens a second MSI database read-only and shows it in a table editor so it can be compared with
 * the current one. The editor and the directory tree get their database through closures over a
 * single local variable. Tables are registered from the current database, and then the variable is
 * switched to the compared database before the tree, table refresh, sorting and first selection
 * run. The compared database's connection is suspended once loading has finished.
 */
using System.IO;
using SelraTix.Database;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.UI.FileEditor;

namespace SelraTix.ViewModels.TableEditor
{
    internal class CompareTableEditorViewModel : WindowViewModel
    {
        private readonly TableEditorViewModel _tableEditorViewModel;
        private readonly MsiDatabase _comparedDatabase;
        private readonly string _title;

        private string? _filterText;

        public CompareTableEditorViewModel(string pathToComparedDatabase)
        {
            MsiDatabase currentDatabase = MsiDatabaseManager.GetDatabase();

            _comparedDatabase = new MsiDatabase();
            _comparedDatabase.OpenDatabase(pathToComparedDatabase, null);

            // The lambdas capture this variable rather than its value, so reassigning it later
            // changes which database they return.
            var compareScopedDatabase = currentDatabase;
            var directoryTree = new DirectoryTree(() => compareScopedDatabase);

            _title = BuildTitle(currentDatabase, pathToComparedDatabase);
            _tableEditorViewModel = new TableEditorViewModel(() => compareScopedDatabase, directoryTree);
            _tableEditorViewModel.IsReadOnly = true;
            // This must run before the switch below, so the table list is taken from the current
            // database.
            _tableEditorViewModel.TableRegistry.InitFromDatabase();

            // From here on, data is retrieved from the compared database instead of the current one
            compareScopedDatabase = _comparedDatabase;

            _tableEditorViewModel.TableRegistry.DirectoryTree.BuildDirectoryTree(System.Threading.CancellationToken.None);
            _tableEditorViewModel.TableRegistry.RefreshTables();
            _tableEditorViewModel.TableRegistry.SortTables();
            _tableEditorViewModel.SelectFirstTable();
            _tableEditorViewModel.SelectFirstRow();

            // This is called only after every read above has finished.
            _comparedDatabase.SuspendConnection();
        }

        public TableEditorViewModel TableEditorViewModel
        {
            get { return _tableEditorViewModel; }
        }
        
        public string Title
        {
            get
            {
                return _title;
            }
        }
        
        public string? FilterText
        {
            get => _filterText;
            set
            {
                SetProperty(ref _filterText, value);
                // Each change to the filter is passed to the editor at once.
                TableEditorViewModel.ApplyFilter(_filterText);
            }
        }

        /// <summary>
        /// Example: a.msi with transform b.mst compared with c.msi gives "Comparing a.msi + b.mst
        /// vs c.msi".
        /// </summary>
        private static string BuildTitle(MsiDatabase currentDatabase, string pathToComparedDatabase)
        {
            string title = "Comparing";
            title += " " + Path.GetFileName(currentDatabase.MsiFilePath);
            if (currentDatabase.IsTransform)
            {
                title += " + " + Path.GetFileName(currentDatabase.MstFilePath);
            }
            title += " vs " + Path.GetFileName(pathToComparedDatabase);
            return title;
        }
    }
}
