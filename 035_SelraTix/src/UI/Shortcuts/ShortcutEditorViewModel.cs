/*
 * View model for editing rows of the Shortcut table through ShortcutEditorModel instances. Its
 * commands open modal MSI pickers for target, location, working directory and icon, and pass a
 * confirmed choice to the edited model. Database events are first handled by the base class; every
 * model is then refreshed when the event touches the Directory table. Inserting a shortcut commits
 * the edited model and then registers the CreateShortcuts and RemoveShortcuts standard actions.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Database.Events;
using SelraTix.Events;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.UI.FileEditor;
using SelraTix.Views;
using SelraTix.Msi.Builder;
using SelraTix.ViewModels;

#endregion

namespace SelraTix.UI.Shortcuts;

public class ShortcutEditorViewModel : GenericSmartUIEditorViewModel<ShortcutEditorModel>
{
    public ShortcutEditorViewModel()
    {
        SelectTargetCommand = new CommandDelegate(SelectTarget);
        SelectLocationCommand = new CommandDelegate(SelectLocation);
        SelectWorkingDirCommand = new CommandDelegate(SelectWorkingDir);
        SelectShortcutIconCommand = new CommandDelegate(SelectShortcutIcon);
        ShowShortcutTableCommand = new CommandDelegate(ShowShortcutTable);
        ExportImageCommands = new UI.Common.ExportImageCommands();
    }

    public ICommand SelectTargetCommand { get; private set; }
    public ICommand SelectLocationCommand { get; private set; }
    public ICommand SelectWorkingDirCommand { get; private set; }
    public ICommand SelectShortcutIconCommand { get; private set; }
    public ICommand ShowShortcutTableCommand { get; private set; }

    public UI.Common.ExportImageCommands ExportImageCommands { get; }

    /// <summary>
    /// Raising the AllComponents change on selection makes bound lists re-query the Component table
    /// each time the view is shown.
    /// </summary>
    public override bool IsViewSelected
    {
        get => base.IsViewSelected;
        set
        {
            if (value) OnPropertyChanged(nameof(AllComponents));
            base.IsViewSelected = value;
        }
    }

    public IEnumerable<AttributeValue> AvailableShowCmds
    {
        get
        {
            // First() throws if the configuration has no lookup for Shortcut/ShowCmd; ToList
            // copies the list so the insert below does not alter the configured one.
            var attributeList = DependencyManager.Find<CellValueLookupConfig>().GetAttributeValueLookups("Shortcut", "ShowCmd").First().Attributes.ToList();
            var defaultValue = new AttributeValue { Value = 0, Description = "None" };
            attributeList.Insert(0, defaultValue);
            return attributeList;
        }
    }

    /// <summary>
    /// Component keys sorted with the default string comparer; null when there is no database or no
    /// Component table.
    /// </summary>
    public IEnumerable<string> AllComponents => MsiDatabaseManager.GetDatabase()?.FindTable("Component")?.Rows
        .Select(x => x["Component"].ValueAsString()).OrderBy(x => x).ToList().AsReadOnly();

    public override void OnBulkCellUpdateEvent(BulkCellUpdateEvent @event)
    {
        base.OnBulkCellUpdateEvent(@event);
        // Only cells of the Directory table trigger a refresh; other tables are left to the base
        // handler.
        if (@event.ModifiedCells.Select(x => x.TableName).Contains("Directory"))
            Models.ForEach(model => { model.Refresh(); });
    }

    public override void OnTableAdded(TableAddedEvent appEvent)
    {
        base.OnTableAdded(appEvent);
        if (appEvent.Table.TableName == "Directory") Models.ForEach(model => { model.Refresh(); });
    }

    public override void OnTableImported(TableImportedEvent appEvent)
    {
        base.OnTableImported(appEvent);
        if (appEvent.Table.TableName == "Directory") Models.ForEach(model => { model.Refresh(); });
    }

    public override void OnTableDropped(TableDroppedEvent appEvent)
    {
        base.OnTableDropped(appEvent);
        if (appEvent.Table.TableName == "Directory") Models.ForEach(model => { model.Refresh(); });
    }

    public override void OnRowsAdded(RowsAddedEvent appEvent)
    {
        base.OnRowsAdded(appEvent);
        // Only the first added row's table is checked.
        if (appEvent.AddedRows.First().Table.TableName == "Directory") Models.ForEach(model => { model.Refresh(); });
    }

    public override void OnRowsDeleted(RowsDeletedEvent appEvent)
    {
        base.OnRowsDeleted(appEvent);
        if (appEvent.DeletedRows.Select(x => x.Table.TableName).Distinct().Contains("Directory"))
            Models.ForEach(model => { model.Refresh(); });
    }

    public override void OnPrimaryKeyModified(PrimaryKeyModifiedEvent appEvent)
    {
        base.OnPrimaryKeyModified(appEvent);
        if (appEvent.AddedRow.Table.TableName == "Directory") Models.ForEach(model => { model.Refresh(); });
    }

    public override void OnRowModified(RowModifiedEvent appEvent)
    {
        base.OnRowModified(appEvent);
        // Among Directory cell edits, only changes to Directory_Parent refresh the models.
        if (appEvent.DataObject.Table.TableName == "Directory" &&
            appEvent.DataObject.Column.ColumnName == "Directory_Parent")
            Models.ForEach(model => { model.Refresh(); });
    }

    protected override string GetManagedTableName()
    {
        return "Shortcut";
    }

    protected override string GetLoadingDisplayValue()
    {
        return "Loading Shortcut Editor";
    }

    /// <summary>
    /// A new shortcut starts with ShowCmdProxy set to 1 after the base class prepares the model.
    /// </summary>
    protected override void StartAddNew()
    {
        base.StartAddNew();
        EditedModel.ShowCmdProxy = 1;
    }

    /// <summary>
    /// The row is committed before the two standard actions are added with the numbers shown.
    /// </summary>
    protected override void InsertNew()
    {
        EditedModel.Commit();
        //Add standard action
        DependencyManager.Find<CustomActionService>().AddStandartAction("CreateShortcuts", 4500, null);
        DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveShortcuts", 3200, null);
    }

    private void SelectTarget()
    {
        SelectFileFromMsiViewModel viewModel = new(EditedModel.TargetPath, true);
        WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(viewModel, true, false);
        viewModel.ShowModalWindow();
        // Confirmed is compared with false, so a null value passes just as true does; a missing
        // selection leaves the model unchanged.
        if (viewModel.Confirmed != false && viewModel.SelectedFile != null) EditedModel.SetTarget(viewModel.SelectedFile);
    }

    private void SelectLocation()
    {
        SelectDirectoryFromMsiViewModel viewModel = new(EditedModel.Location, false);
        WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(viewModel, true, false);
        viewModel.ShowModalWindow();

        if (viewModel.Confirmed != false && viewModel.SelectedDirectory != null) EditedModel.SetLocation(viewModel.SelectedDirectory);
    }

    private void SelectWorkingDir()
    {
        SelectDirectoryFromMsiViewModel viewModel = new(EditedModel.WorkingDir, false);
        WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(viewModel, true, false);
        viewModel.ShowModalWindow();

        // A directory with an empty Directory key is ignored as a working directory.
        if (viewModel.Confirmed != false && viewModel.SelectedDirectory != null && viewModel.SelectedDirectory.Directory.IsNotEmpty())
            EditedModel.SetWorkingDir(viewModel.SelectedDirectory);
    }

    private void SelectShortcutIcon()
    {
        // Validation runs first; any error on Name stops the icon picker from opening.
        EditedModel.ValidateBeforeSetIcon();
        if (EditedModel.GetErrors("Name").IsNotEmpty()) return;

        SelectIconFromMsiViewModel viewModel = new();
        WindowManager.CreateWindow<SelectIconFromMsiWindow>(viewModel, true, false);
        // Unlike the other pickers, the result is applied in the close handler, which is attached
        // before ShowModalWindow so it is in place when the window closes.
        viewModel.CloseWindowRequest += (o, e) =>
        {
            if (viewModel.Confirmed != false && viewModel.SelectedModel != null)
                EditedModel.SetIcon(viewModel.SelectedModel.FileName, viewModel.SelectedModel.Icon);
        };
        viewModel.ShowModalWindow();
    }

    /// <summary>
    /// Switches the main window to the table editor with the Shortcut table selected; does nothing
    /// if that table does not exist.
    /// </summary>
    private void ShowShortcutTable()
    {
        var shortcutTable = MsiDatabaseManager.GetDatabase().FindTable("Shortcut");
        if (shortcutTable != null)
        {
            DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
            DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(shortcutTable.TableName);
        }
    }
}
