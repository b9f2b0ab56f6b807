using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Tests.DatabaseEngine;
using SelraTix.UI.Upgrade;
using SelraTix.ViewModels;
using Xunit;

// The editor models' files import these 035 namespaces, whose types are not compiled in here.
namespace SelraTix.Events { }
namespace SelraTix.Properties { }
namespace SelraTix.Exceptions { }

// The WPF command manager that the editor's commands name; nothing raises it here.
namespace System.Windows.Input
{
    internal static class CommandManager
    {
        public static event EventHandler? RequerySuggested;
    }
}

namespace SelraTix.Tests.MsiEditor
{
    [Collection("MsiDatabase")]
    public class EditorModelTests
    {
        [Fact]
        public void UpgradeFlagSetAgainOrClearedAgainKeepsOtherBits()
        {
            using var db = new TemplateDatabase();
            MsiDataRow row = MsiDatabaseUtils.FindOrInitPredefinedTable("Upgrade").CreateRow();
            row["Attributes"].Value = 2;
            var model = new UpgradeEditorModel(row);

            model.IsDetectOnly = true;
            model.IsIgnoreRemoveFailure = false;

            Assert.Equal(2, row["Attributes"].Value);
        }

        [Fact]
        public void ColumnRenamedThenRemovedIsDroppedFromTheTable()
        {
            using var db = new TemplateDatabase();
            var editor = new SchemaEditor(db.Database.FindTable("Property").Copy());
            editor.SelectedColumn = editor.Columns.Single(x => x.ColumnName == "Value");
            editor.SelectedColumn.ColumnName = "Renamed";

            editor.RemoveColumnCommand.Execute(null);
            editor.Confirm();

            Assert.Equal(["Property"], editor.MainModel.UnderlyingTable.Columns.Select(x => x.ColumnName));
        }

        /// <summary>
        /// The schema dialogs' base, set up as the edit-schema window sets it up, with its confirm
        /// reduced to the commit.
        /// </summary>
        private class SchemaEditor : AbstractEditTableSchemaViewModel
        {
            public SchemaEditor(MsiDataTable table)
            {
                MainModel = new EditSchemaModel(table, true);
                foreach (var column in table.Columns)
                {
                    MainModel.Columns.Add(new EditSchemaColumnModel(MainModel, column));
                }
            }

            public override List<string> AvailableTypes => [.. EditSchemaColumnModel.TypeLookup.Keys];

            public void Confirm() => CommitChanges();
        }
    }
}
