/*
 * Drives the service install editor over the ServiceInstall table. It reloads its models whenever
 * the Component or File table, or rows in one, is added, imported, dropped, modified or re-keyed,
 * and each handler then passes the event on to the base. InsertNew checks start and service type
 * and defaults ErrorControl. It keys the row from the service name, adds the row and, if needed,
 * its table to the database, and then registers the DeleteServices and InstallServices standard
 * actions. SelectTarget picks a file from the package through a modal dialog.
 */
namespace SelraTix.UI.Services;

using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Database.Events;
using SelraTix.Events;
using TableDroppedEvent = SelraTix.Events.TableDroppedEvent;
using TableImportedEvent = SelraTix.Events.TableImportedEvent;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using SelraTix.Views;

public class ServiceEditorViewModel : GenericSmartUIEditorViewModel<ServiceEditorModel>
{
    #region Constructors

    public ServiceEditorViewModel()
    {
        this.SelectTargetCommand = new CommandDelegate(this.SelectTarget);
        this.ShowServiceTableCommand = new CommandDelegate(this.ShowServiceTable);
    }

    #endregion

    #region Public Properties

    public ICommand SelectTargetCommand { get; private set; }

    public ICommand ShowServiceTableCommand { get; private set; }

    #endregion

    #region Public Methods

    /// <summary>
    /// Each handler below refreshes Models only when the change touches Component or File, then
    /// calls the base handler in every case.
    /// </summary>
    public override void OnTableAdded(TableAddedEvent appEvent)
    {
        if (this.IsDependentTableModified(appEvent.Table))
        {
            this.Models.Refresh();
        }

        base.OnTableAdded(appEvent);
    }

    public override void OnTableImported(TableImportedEvent appEvent)
    {
        if (this.IsDependentTableModified(appEvent.Table))
        {
            this.Models.Refresh();
        }

        base.OnTableImported(appEvent);
    }

    public override void OnTableDropped(TableDroppedEvent appEvent)
    {
        if (this.IsDependentTableModified(appEvent.Table))
        {
            this.Models.Refresh();
        }

        base.OnTableDropped(appEvent);
    }

    /// <summary>
    /// Checks the table of each added row; one matching row is enough to refresh.
    /// </summary>
    public override void OnRowsAdded(RowsAddedEvent appEvent)
    {
        if (this.IsDependentTableModified(appEvent.AddedRows))
        {
            this.Models.Refresh();
        }

        base.OnRowsAdded(appEvent);
    }

    public override void OnRowsDeleted(RowsDeletedEvent appEvent)
    {
        if (this.IsDependentTableModified(appEvent.DeletedRows))
        {
            this.Models.Refresh();
        }

        base.OnRowsDeleted(appEvent);
    }

    /// <summary>
    /// Only the table of the row that carries the new key is checked.
    /// </summary>
    public override void OnPrimaryKeyModified(PrimaryKeyModifiedEvent appEvent)
    {
        if (this.IsDependentTableModified(appEvent.AddedRow.Table))
        {
            this.Models.Refresh();
        }

        base.OnPrimaryKeyModified(appEvent);
    }

    public override void OnRowModified(RowModifiedEvent appEvent)
    {
        if (this.IsDependentTableModified(appEvent.DataObject.Table))
        {
            this.Models.Refresh();
        }

        base.OnRowModified(appEvent);
    }

    #endregion

    #region Override Methods

    /// <summary>
    /// Each model is built with the inverse of IsEditMode as its second argument.
    /// </summary>
    protected override ServiceEditorModel InstantiateModel(MsiDataRow row)
    {
        return new ServiceEditorModel(row, !this.IsEditMode);
    }

    protected override string GetManagedTableName()
    {
        return "ServiceInstall";
    }

    protected override void InsertNew()
    {
        // StartType and ServiceType have no default, so a missing value throws before anything is
        // written.
        if (this.EditedModel.Row["StartType"].Value == null)
        {
            throw new AppRuntimeException("Startup type must be selected");
        }

        if (this.EditedModel.Row["ServiceType"].Value == null)
        {
            throw new AppRuntimeException("Service type must be selected");
        }

        // ErrorControl falls back to 0 when unset.
        if (this.EditedModel.Row["ErrorControl"].Value == null)
        {
            this.EditedModel.Row["ErrorControl"].Value = 0;
        }

        // CommitChanges runs before the key is generated from the model's ServiceName.
        this.EditedModel.CommitChanges();
        this.EditedModel.Row["ServiceInstall"].Value = MsiDatabaseUtils.GenerateUniqueKey(this.EditedModel.Row.Table, "ServiceInstall", this.EditedModel.ServiceName);
        this.EditedModel.Row.Table.AddRow(this.EditedModel.Row);

        // The row is added to its table first; the table is attached to the database only if it is
        // not already there.
        if (!this.EditedModel.Row.Table.AddedToDatabase)
        {
            this.EditedModel.Row.Table.Database.AddTable(this.EditedModel.Row.Table);
        }

        // Registers DeleteServices with 2000 and InstallServices with 5800, both under the
        // VersionNT condition.
        var customActionService = DependencyManager.Find<CustomActionService>();
        customActionService.AddStandartAction("DeleteServices", 2000, "VersionNT");
        customActionService.AddStandartAction("InstallServices", 5800, "VersionNT");
    }

    protected override string GetLoadingDisplayValue()
    {
        return "Loading Services Editor";
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Does nothing without a ServiceInstall table; otherwise it opens the table editor and then
    /// selects this table.
    /// </summary>
    private void ShowServiceTable()
    {
        var serviceInstallTable = MsiDatabaseManager.GetDatabase().FindTable("ServiceInstall");

        if (serviceInstallTable != null)
        {
            DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
            DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(serviceInstallTable.TableName);
        }
    }

    private void SelectTarget()
    {
        // The dialog starts from the current ServiceFile as text; cancelling, or confirming with
        // no file selected, leaves the target unchanged.
        var vm = new SelectFileFromMsiViewModel(EditedModel.ServiceFile.SafeToString(), true);
        WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(vm, true, false);
        vm.ShowModalWindow();

        if (vm.Confirmed && vm.SelectedFile != null)
        {
            EditedModel.SetTarget(vm.SelectedFile);
        }
    }

    /// <summary>
    /// Matches by table name only: Component or File.
    /// </summary>
    private bool IsDependentTableModified(MsiDataTable table)
    {
        return table.TableName == "Component" || table.TableName == "File";
    }

    /// <summary>
    /// True if any row belongs to Component or File; an empty list gives false.
    /// </summary>
    private bool IsDependentTableModified(IEnumerable<MsiDataRow> rows)
    {
        return rows.Where(row => this.IsDependentTableModified(row.Table)).Any();
    }

    #endregion
}
