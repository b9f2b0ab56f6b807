/*
 * Drives the service control editor, supplying pick lists of services and components, inserting
 * new ServiceControl rows and opening the raw table editor. Selecting the view raises change
 * notices for both lists, so their getters run again against the current database. InsertNew
 * creates the ServiceControl table from the edited row's table if it is missing and assigns a
 * generated key. It then checks the required columns, creates a missing component and registers
 * the StartServices and StopServices standard actions.
 */
namespace SelraTix.UI.ServiceControl;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using SelraTix.Views;

public class ServiceControlEditorViewModel : GenericSmartUIEditorViewModel<ServiceControlEditorModel>
{
    #region Constructors

    public ServiceControlEditorViewModel()
    {
        this.ShowServiceControlTableCommand = new CommandDelegate(this.ShowServiceControlTable);
    }

    #endregion

    #region Public Properties

    public ICommand ShowServiceControlTableCommand { get; private set; }

    public override bool IsViewSelected
    {
        get
        {
            return base.IsViewSelected;
        }
        set
        {
            // Notices go out before the base setter so the lists pick up tables changed while the
            // view was hidden; deselecting raises nothing.
            if (value)
            {
                this.OnPropertyChanged(nameof(AvailableServices));
                this.OnPropertyChanged(nameof(AllComponents));
            }
            base.IsViewSelected = value;
        }
    }

    /// <summary>
    /// Names from every ServiceInstall row in table order, duplicates kept; null when no database
    /// is open or the table is absent.
    /// </summary>
    public IEnumerable<string> AvailableServices
    {
        get
        {
            var database = MsiDatabaseManager.GetDatabase();
            if (database == null) return null;

            var siTable = database.FindTable("ServiceInstall");
            if (siTable == null) return null;

            return siTable.Rows.Select(x => x["Name"].ValueAsString()).AsReadOnly();
        }
    }

    /// <summary>
    /// Same as AvailableServices but taken from the Component table's key column and sorted with
    /// OrderBy's default string comparison.
    /// </summary>
    public IEnumerable<string> AllComponents
    {
        get
        {
            var database = MsiDatabaseManager.GetDatabase();
            if (database == null) return null;

            var compTable = database.FindTable("Component");
            if (compTable == null) return null;

            return compTable.Rows.Select(x => x["Component"].ValueAsString()).OrderBy(x => x).AsReadOnly();
        }
    }

    #endregion

    #region Override Methods

    protected override void InsertNew()
    {
        var table = MsiDatabaseManager.GetDatabase().FindTable("ServiceControl");

        if (table == null)
        {
            // The edited row's own table is added as the ServiceControl table, then looked up
            // again so table holds what the database returns.
            MsiDatabaseManager.GetDatabase().AddTable(this.EditedModel.Row.Table);
            table = MsiDatabaseManager.GetDatabase().FindTable("ServiceControl");
        }

        // The key is generated before the checks below, so an insert that throws still leaves the
        // new key on the edited row.
        this.EditedModel.Row["ServiceControl"].Value = MsiDatabaseUtils.GenerateUniqueKey(table, "ServiceControl", "ServiceControl");

        if (this.EditedModel.Row["Name"].Value == null)
        {
            throw new AppRuntimeException("Name cannot be null. Please enter a service name");
        }

        // An Event of 0 means no flag is set, the same case the model's validator rejects.
        if (this.EditedModel.Row["Event"].Value == null || this.EditedModel.Row["Event"].Value.ToInt() == 0)
        {
            throw new AppRuntimeException("Event cannot be null. Please select at least one operation");
        }

        if (this.EditedModel.Row["Component_"].Value == null)
        {
            throw new AppRuntimeException("Component cannot be null. Please select a component or enter a new one");
        }

        var componentTable = MsiDatabaseManager.GetDatabase().FindTable("Component");
        // Looks up the Component row whose key equals the edited Component_ value so a typed
        // component name can be resolved or created.
        var componentRow = componentTable.FindRows()
            .Where("Component", this.EditedModel.Row["Component_"].ValueAsString())
            .GetSingleResult();
        
        if (componentRow == null && componentRow == null)
        {
            // component doesn't exist -> create one
            componentRow = componentTable.CreateRow();
            componentRow["Component"].Value = this.EditedModel.Row["Component_"].Value;
            // The new component gets a fresh upper-case GUID in braces, sits under TARGETDIR with
            // Attributes 0 and no KeyPath, and is linked to the main feature.
            componentRow["ComponentId"].Value = $"{{{Guid.NewGuid().ToString().ToUpper()}}}";
            componentRow["Directory_"].Value = "TARGETDIR";
            componentRow["Attributes"].Value = 0;
            componentRow["KeyPath"].Value = null;
            componentTable.AddRow(componentRow);

            MsiDatabaseUtils.ConnectComponentToMainFeature(this.EditedModel.Row["Component_"].Value.ToString());
        }

        // Wait defaults to 0 when it was never set.
        if (this.EditedModel.Row["Wait"].Value == null)
        {
            this.EditedModel.Row["Wait"].Value = 0;
        }

        table.AddRow(this.EditedModel.Row);

        // Registers StartServices with 5900 and StopServices with 1900, both under the VersionNT
        // condition, on every insert that gets this far.
        var customActionService = DependencyManager.Find<CustomActionService>();
        customActionService.AddStandartAction("StartServices", 5900, "VersionNT");
        customActionService.AddStandartAction("StopServices", 1900, "VersionNT");
    }

    protected override string GetManagedTableName()
    {
        return "ServiceControl";
    }

    protected override string GetLoadingDisplayValue()
    {
        return "Loading Service Control Editor";
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Does nothing without a ServiceControl table; otherwise it opens the table editor first and
    /// then selects this table in it.
    /// </summary>
    private void ShowServiceControlTable()
    {
        var serviceControlTable = MsiDatabaseManager.GetDatabase().FindTable("ServiceControl");

        if (serviceControlTable != null)
        {
            DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
            DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(serviceControlTable.TableName);
        }
    }

    #endregion
}
