/*
 * Adds one row to the Registry table under a chosen registry tree node. The constructor finds or
 * creates the Registry table, makes a row that is not yet added, and builds four field models that
 * all edit that row through one shared tree item. Confirm fills the generated key, the root and
 * the key path from the owner node, adds the row, registers the table if the database still lacks
 * it, and closes the window. Cancel only closes, so the row is never added.
 */
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Presentation;
using System.Windows.Input;

namespace SelraTix.ViewModels
{
    public class AddRegistryRowViewModel : WindowViewModel
    {
        private ObservableList<AddRegistryRowModel> models;

        private RegistryTreeViewItem registrtyTreeViewItem;

        private RegistryTreeViewNode ownerNode;

        public ICommand ConfirmCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ObservableList<AddRegistryRowModel> Models => models;

        public AddRegistryRowViewModel(RegistryTreeViewNode ownerNode)
        {
            this.ownerNode = ownerNode;

            MsiDataTable table = MsiDatabaseManager.GetDatabase().FindTable("Registry");
            if (table == null)
            {
                table = MsiDatabaseManager.GetDatabase().CreatePredefinedTable("Registry");
            }

            MsiDataRow row = table.CreateRow();

            registrtyTreeViewItem = new(row);
            models = new ObservableList<AddRegistryRowModel>();

            ConfirmCommand = new CommandDelegate(Confirm);
            CancelCommand = new CommandDelegate(CloseWindow);

            models.Add(new AddRegistryNameRowModel(registrtyTreeViewItem));
            models.Add(new AddRegistryTypeRowModel(registrtyTreeViewItem));
            models.Add(new AddRegistryValueRowModel(registrtyTreeViewItem));
            models.Add(new AddRegistryComponentRowModel(registrtyTreeViewItem));
        }

        private void Confirm()
        {
            MsiDataTable table = registrtyTreeViewItem.UnderliningRow.Table;
            MsiDataRow row = registrtyTreeViewItem.UnderliningRow;

            string key = MsiDatabaseUtils.GenerateUniqueKey(table, "Registry", "Reg_1");
            row["Registry"].Value = key;
            row["Root"].Value = MsiDatabaseConstants.RegRootToMsiRegRoot[ownerNode.RegistryRoot];
            string value;
            // When the node's key itself maps to a root, the row gets a default key name.
            // Otherwise the root and its separator are cut off: a 4-character root followed by
            // "\Software\App" gives Substring(5) = "Software\App".
            if (MsiDatabaseConstants.RegRootToMsiRegRoot[ownerNode.RegistryKey] != null)
            {
                value = "New Key #1";
            }
            else
            {
                value = ownerNode.RegistryKey.Substring(ownerNode.RegistryRoot.Length + 1);
            }
            row["Key"].Value = value;

            table.AddRow(row);
            // Covers the case where the constructor created the table and the database still does
            // not find it, so the table is registered after it holds the row.
            if (MsiDatabaseManager.GetDatabase().FindTable("Registry") == null)
            {
                MsiDatabaseManager.GetDatabase().AddTable(table);
            }

            CloseWindow();
        }
    }
}
