/*
 * Edits rows of the MSI ServiceInstall table through a generic editor base, wrapping each row in a
 * ServiceEditorModel. Two commands let the user pick the service's target file from a modal MSI
 * file picker, or jump to the ServiceInstall table in the table editor. Inserting a new service
 * checks required columns and assigns a unique key built from the service name. It then adds the
 * row, and the table too if the database lacks it, and registers the DeleteServices and
 * InstallServices standard actions. Table and row events that touch the Component or File tables
 * refresh the model list before the base handler runs.
 */
namespace SelraTix.ViewModels
{
    using SelraTix.Commons;
    using SelraTix.Database;
    using SelraTix.Database.Events;
    using SelraTix.Events;
    using SelraTix.Models;
    using SelraTix.Presentation;
    using SelraTix.Services;
    using SelraTix.ViewModels;
    using SelraTix.Views;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    public class ServiceEditorViewModel : GenericSmartUIEditorViewModel<ServiceEditorModel>
    {
        public ServiceEditorViewModel()
        {
            SelectTargetCommand = new CommandDelegate(SelectTarget);
            ShowServiceTableCommand = new CommandDelegate(ShowServiceTable);
        }

        protected override ServiceEditorModel InstantiateModel(MsiDataRow row)
        {
            return new ServiceEditorModel(row, !IsEditMode);
        }

        private void SelectTarget()
        {
            // The picker window is created for this view model first, and ShowModalWindow is
            // called after it.
            SelectFileFromMsiViewModel viewModel = new SelectFileFromMsiViewModel();
            WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(viewModel, true);
            viewModel.ShowModalWindow();

            // Cancelling the dialog, or confirming with no file selected, leaves the edited model
            // unchanged.
            if (viewModel.Confirmed && viewModel.SelectedFile != null)
                this.EditedModel.SetTarget(viewModel.SelectedFile);
        }

        protected override string GetManagedTableName()
        {
            return MsiDatabaseUtils.ServiceInstallTableName;
        }

        public ICommand SelectTargetCommand { get; private set; }
        public ICommand ShowServiceTableCommand { get; private set; }

        protected override void InsertNew()
        {
            // A missing start type or service type aborts insertion with AppRuntimeException
            // before anything is committed or added to a table.
            if(EditedModel.Row[MsiDatabaseUtils.ServiceInstallStartTypeColumnName].Value == null)
                throw new AppRuntimeException("Startup type must be selected");

            if (EditedModel.Row[MsiDatabaseUtils.ServiceInstallServiceTypeColumnName].Value == null)
                throw new AppRuntimeException("Service type must be selected");

            // An empty error control column is given the default value 0.
            if (EditedModel.Row[MsiDatabaseUtils.ServiceInstallErrorControlColumnName].Value == null)
                EditedModel.Row[MsiDatabaseUtils.ServiceInstallErrorControlColumnName].Value = 0;

            // Changes are committed first; the key column is then filled by GenerateUniqueKey from
            // the table, the ServiceInstall key column and ServiceName.
            EditedModel.CommitChanges();
            EditedModel.Row["ServiceInstall"].Value = MsiDatabaseUtils.GenerateUniqueKey(
                EditedModel.Row.Table,
                "ServiceInstall",
                EditedModel.ServiceName);

            // The row is added to its table, and the table itself is added only if it is not yet
            // part of the database.
            EditedModel.Row.Table.AddRow(EditedModel.Row);
            if(!EditedModel.Row.Table.AddedToDatabase)
                EditedModel.Row.Table.Database.AddTable(EditedModel.Row.Table);

            // Both standard actions carry the condition VersionNT, with 2000 for DeleteServices
            // and 5800 for InstallServices, and are requested on every insert.
            DependencyManager.Find<CustomActionService>().AddStandartAction("DeleteServices", 2000, "VersionNT");
            DependencyManager.Find<CustomActionService>().AddStandartAction("InstallServices", 5800, "VersionNT");
        }

        private void ShowServiceTable()
        {
            MsiDataTable table = MsiDatabaseManager.GetDatabase().FindTable(Database.MsiDatabaseUtils.ServiceInstallTableName);

            // If the database has no ServiceInstall table, the command does nothing.
            if (table != null)
            {
                // The main view switches to the table editor before that editor is told which
                // table to select.
                DependencyManager.Find<MainApplicationViewModel>().ShowEditorCommand.Execute(null);
                DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(table.TableName);
            }
        }

        protected override string GetLoadingDisplayValue()
        {        
            return "Loading Services Editor";
        }

        public override void OnTableAdded(TableAddedEvent appEvent)
        {
            // Every event handler below follows this pattern: refresh Models when the Component or
            // File table is affected, then always call the base handler.
            if(IsDependentTableModified(appEvent.Table))
                Models.Refresh();

            base.OnTableAdded(appEvent);
        }

        public override void OnTableImported(Events.TableImportedEvent appEvent)
        {
            if (IsDependentTableModified(appEvent.Table))
                Models.Refresh();

            base.OnTableImported(appEvent);
        }

        public override void OnTableDropped(Events.TableDroppedEvent appEvent)
        {
            if (IsDependentTableModified(appEvent.Table))
                Models.Refresh();

            base.OnTableDropped(appEvent);
        }

        public override void OnRowsAdded(RowsAddedEvent appEvent)
        {
            if (IsDependentTableModified(appEvent.AddedRows))
                Models.Refresh();

            base.OnRowsAdded(appEvent);
        }

        public override void OnRowsDeleted(RowsDeletedEvent appEvent)
        {
            if (IsDependentTableModified(appEvent.DeletedRows))
                Models.Refresh();

            base.OnRowsDeleted(appEvent);
        }

        public override void OnPrimaryKeyModified(PrimaryKeyModifiedEvent appEvent)
        {
            // For a primary key change, the affected table is taken from the event's added row.
            if (IsDependentTableModified(appEvent.AddedRow.Table))
                Models.Refresh();

            base.OnPrimaryKeyModified(appEvent);
        }

        public override void OnRowModified(RowModifiedEvent appEvent)
        {
            if (IsDependentTableModified(appEvent.DataObject.Table))
                Models.Refresh();

            base.OnRowModified(appEvent);
        }

        private bool IsDependentTableModified(MsiDataTable table)
        {
            // Tables are matched by name only.
            return
                table.TableName == MsiDatabaseUtils.ComponentTableName ||
                table.TableName == MsiDatabaseUtils.FileTableName;
        }

        private bool IsDependentTableModified(IEnumerable<MsiDataRow> rows)
        {
            // Returns true if at least one row belongs to the Component or File table; an empty
            // sequence gives false.
            return rows.Where(row => IsDependentTableModified(row.Table)).Any();
        }
    }
}
