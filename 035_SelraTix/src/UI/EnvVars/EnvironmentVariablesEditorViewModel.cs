/*
 * Drives the environment variable editor over the Environment table using
 * `EnvironmentVariablesEditorModel` rows. It exposes the prefix and replacement dictionaries and a
 * sorted component list for the UI. When a row is added, it creates the table if needed, keys the
 * row and links its component. It also registers the two standard environment actions and can open
 * the table editor on the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.ViewModels;

namespace SelraTix.UI.EnvVars
{
    public class EnvironmentVariablesEditorViewModel : GenericSmartUIEditorViewModel<EnvironmentVariablesEditorModel>
    {
        public EnvironmentVariablesEditorViewModel()
        {
            ShowEnvironmentTableCommand = new CommandDelegate(ShowEnvironmentTable);
        }

        public ICommand ShowEnvironmentTableCommand { get; }

        public override bool IsViewSelected
        {
            get => base.IsViewSelected;
            set
            {
                // The component list is refreshed before the base property changes, so choices
                // shown on reselect include components added elsewhere.
                if (value)
                {
                    OnPropertyChanged("AllComponents");
                }

                base.IsViewSelected = value;
            }
        }

        public IDictionary<string, string> OnInstallDictionary => MsiDatabaseConstants.EnvVarOnInstallPrefixes;

        public IDictionary<string, string> OnUninstallDictionary => MsiDatabaseConstants.EnvVarOnUninstallPrefixes;

        public IDictionary<string, string> EnvVarReplacementTypes => MsiDatabaseConstants.EnvVarReplacementTypes;

        public IEnumerable<string> AllComponents
        {
            get
            {
                var componentsTable = MsiDatabaseManager.GetDatabase()?.FindTable("Component");
                if (componentsTable == null)
                {
                    // Null when no database is loaded or it has no Component table.
                    return null;
                }

                return componentsTable.Rows.Select(x => x["Component"].ValueAsString()).OrderBy(x => x).ToList()
                    .AsReadOnly();
            }
        }

        protected override void OpenFlyout()
        {
            base.OpenFlyout();
            OnPropertyChanged("AllComponents");
        }

        protected override void InsertNew()
        {
            var tableEnvironment = MsiDatabaseManager.GetDatabase().FindTable("Environment");

            if (tableEnvironment == null)
            {
                // With no Environment table yet, the edited row's own table is added to the
                // database and then looked up again.
                MsiDatabaseManager.GetDatabase().AddTable(EditedModel.Row.Table);
                tableEnvironment = MsiDatabaseManager.GetDatabase().FindTable("Environment");
            }

            // The primary key is built from the name without prefixes and made unique within the
            // table.
            EditedModel.EnvironmentPk =
                MsiDatabaseUtils.GenerateUniqueKey(tableEnvironment, "Environment", EditedModel.NameWOPrefixes);
            MsiDatabaseUtils.InsertNewComponentIfNotExists(EditedModel.ComponentFk);
            tableEnvironment.AddRow(EditedModel.Row, null);
            // Both standard actions are registered on every insert.
            DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveEnvironmentStrings", 3300, null);
            DependencyManager.Find<CustomActionService>().AddStandartAction("WriteEnvironmentStrings", 5200, null);
        }

        protected override string GetManagedTableName()
        {
            return "Environment";
        }

        protected override string GetLoadingDisplayValue()
        {
            return "Loading Environment Variable Editor";
        }

        private void ShowEnvironmentTable()
        {
            var tableEnvironment = MsiDatabaseManager.GetDatabase().FindTable("Environment");

            if (tableEnvironment != null)
            {
                // Does nothing when the table is missing; otherwise it opens the table editor
                // first and then selects the table in it.
                DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
                DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(tableEnvironment.TableName);
            }
        }
    }
}
