/*
 * Edits rows of the MSI "Environment" table through a generic flyout editor. New entries get
 * preset defaults, insertion creates the table and the referenced component when they are missing,
 * and two standard actions are registered with each insert.
 */
using System.Linq;
using SelraTix.Commons;
using SelraTix.Controls;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.Services;
using SelraTix.UI.EnvVars;

namespace SelraTix.ViewModels
{
    public class EnvironmentVariablesEditorViewModel : GenericSmartUIEditorViewModel<EnvironmentVariablesEditorModel>
    {
        public System.Windows.Input.ICommand ShowEnvironmentTableCommand { get; private set; }

        public EnvironmentVariablesEditorViewModel()
        {
            this.ShowEnvironmentTableCommand = new CommandDelegate(ShowEnvironmentTable);
        }

        /// <summary>
        /// The base prepares EditedModel first, and these assignments then override its values, so
        /// every new entry starts with the same type flag and install, replacement and uninstall
        /// values.
        /// </summary>
        protected override void StartAddNew()
        {
            base.StartAddNew();
            this.EditedModel.IsSysType = true;
            this.EditedModel.OnInstallValue = "=";
            this.EditedModel.ReplacementValue = "[~];";
            this.EditedModel.OnUninstallValue = "-";
        }

        /// <summary>
        /// AllComponents builds a new list on every read, so raising its change here lets the
        /// flyout show components added since it was last opened.
        /// </summary>
        protected override void OpenFlyout()
        {
            base.OpenFlyout();
            OnPropertyChanged("AllComponents");
        }

        /// <summary>
        /// Order matters: the table must exist before a key can be generated against it, and the
        /// component named by ComponentFk is ensured before the row referring to it is added.
        /// </summary>
        protected override void InsertNew()
        {
            // create table if does not exists
            var evnTable = Database.MsiDatabaseManager.GetDatabase().FindTable("Environment");
            // When the table is missing, the edited row's own table is added and then looked up
            // again, so the rest of the method works on the instance the database returns.
            if (evnTable == null)
            {
                Database.MsiDatabaseManager.GetDatabase().AddTable(this.EditedModel.Row.Table);
                evnTable = Database.MsiDatabaseManager.GetDatabase().FindTable("Environment");
            }

            this.EditedModel.EnvironmentPk = Database.MsiDatabaseUtils.GenerateUniqueKey(evnTable, "Environment", this.EditedModel.NameWOPrefixes);
            // if does not exists component => it will create it 
            Database.MsiDatabaseUtils.InsertNewComponentIfNotExists(this.EditedModel.ComponentFk);
            // insert row
            evnTable.AddRow(this.EditedModel.Row);

            DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveEnvironmentStrings", 3300);
            DependencyManager.Find<CustomActionService>().AddStandartAction("WriteEnvironmentStrings", 5200);
        }

        protected override string GetManagedTableName()
        {
            return "Environment";
        }

        public System.Collections.Generic.IDictionary<string, string> OnInstallDictionary => Database.MsiDatabaseConstants.EnvVarOnInstallPrefixes;
        public System.Collections.Generic.IDictionary<string, string> OnUninstallDictionary => Database.MsiDatabaseConstants.EnvVarOnUninstallPrefixes;
        public System.Collections.Generic.IDictionary<string, string> EnvVarReplacementTypes => Database.MsiDatabaseConstants.EnvVarReplacementTypes;

        /// <summary>
        /// Null when no database is open or it has no Component table; otherwise a read-only
        /// snapshot of the Component column, sorted with the default string comparer.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> AllComponents
        {
            get
            {
                var compTable = Database.MsiDatabaseManager.GetDatabase()?.FindTable("Component");
                return compTable?.Rows.Select(x => x["Component"].ValueAsString()).OrderBy(x => x).ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Does nothing without an Environment table; otherwise it switches to the table editor
        /// first and only then selects the table in it.
        /// </summary>
        private void ShowEnvironmentTable()
        {
            var envTable = Database.MsiDatabaseManager.GetDatabase().FindTable("Environment");
            if (envTable != null)
            {
                DependencyManager.Find<MainApplicationViewModel>().ShowEditorCommand.Execute(null);
                DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(envTable.TableName);
            }
        }

        protected override string GetLoadingDisplayValue()
        {
            return "Loading Environment Variable Editor";
        }
    }
}
