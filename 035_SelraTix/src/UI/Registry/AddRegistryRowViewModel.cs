/*
 * Backs the add-registry window. The constructor finds or creates the Registry table, makes a new
 * row from it and wraps that row in one RegistryTreeViewItem, which the four row models share and
 * fill with the user's edits. Confirm fills the key columns from the owner tree node and adds the
 * row to the table. It then adds the table to the database when needed, ensures the component
 * exists and closes the window. Cancel only closes the window.
 */
using SelraTix.Database;
using SelraTix.Presentation;
using System.Windows.Input;

namespace SelraTix.UI.Registry
{
    public class AddRegistryRowViewModel : WindowViewModel
    {
        private readonly ObservableList<AddRegistryRowModel> _models;
        private readonly RegistryTreeViewItem _registrtyTreeViewItem;
        private readonly RegistryTreeViewNode _ownerNode;

        public AddRegistryRowViewModel(RegistryTreeViewNode ownerNode)
        {
            _ownerNode = ownerNode;
            // A missing Registry table is created here but is added to the database only in
            // Confirm.
            MsiDataTable registryTable = MsiDatabaseManager.GetDatabase().FindTable("Registry") ?? MsiDatabaseManager.GetDatabase().CreatePredefinedTable("Registry");
            MsiDataRow registryRow = registryTable.CreateRow();
            _registrtyTreeViewItem = new RegistryTreeViewItem(registryRow);

            _models = new ObservableList<AddRegistryRowModel>
            {
                new AddRegistryNameRowModel(_registrtyTreeViewItem),
                new AddRegistryTypeRowModel(_registrtyTreeViewItem),
                new AddRegistryValueRowModel(_registrtyTreeViewItem),
                new AddRegistryComponentRowModel(_registrtyTreeViewItem),
            };

            ConfirmCommand = new CommandDelegate(Confirm);
            // Cancel only closes the window; the row made above is never added to its table,
            // because AddRow is called only in Confirm.
            CancelCommand = new CommandDelegate(CloseWindow);
        }

        public ICommand ConfirmCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ObservableList<AddRegistryRowModel> Models => _models;

        private void Confirm()
        {
            // Root and Key come from the owner node. Key is a placeholder when the full key maps
            // to a root; otherwise it is the key minus the root and its backslash. For example,
            // HKEY_CURRENT_USER\Software\App with a root of length 17 gives Software\App.
            var table = _registrtyTreeViewItem.UnderliningRow.Table;
            var row = _registrtyTreeViewItem.UnderliningRow;

            // Registry
            string uniqueKey = MsiDatabaseUtils.GenerateUniqueKey(table, "Registry", "Reg_1");
            row["Registry"].Value = uniqueKey;

            // Root
            row["Root"].Value = MsiDatabaseConstants.RegRootToMsiRegRoot[_ownerNode.RegistryRoot];

            // Key
            row["Key"].Value = MsiDatabaseConstants.RegRootToMsiRegRoot[_ownerNode.RegistryKey] != null
                ? "New Key #1"
                : _ownerNode.RegistryKey.Substring(_ownerNode.RegistryRoot.Length + 1);

            // Add to the table
            table.AddRow(row);
            // Checked after AddRow because a table created by CreatePredefinedTable in the
            // constructor is not yet part of the database.
            if (!table.AddedToDatabase)
            {
                MsiDatabaseManager.GetDatabase().AddTable(table);
            }

            // Add default component if missing
            MsiDatabaseUtils.InsertNewComponentIfNotExists(row["Component_"].ValueAsString());

            // All done
            CloseWindow();
        }
    }
}
