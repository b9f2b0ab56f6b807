/*
 * Drives the ODBC driver editor: the generic base editor manages rows of the ODBCDriver table, and
 * this view model keeps a list of the edited driver's ODBCAttribute rows. Setting EditedModel
 * reads that list. Each confirmed add or edit, and each remove, writes to the attribute table and
 * then rebuilds the list from the table instead of patching it. Modal dialogs collect attribute
 * values and file choices. Navigation commands switch to the table editor and select a table or
 * row, and inserting a new driver also registers three standard actions.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using SelraTix.Views;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace SelraTix.UI.ODBC
{
    internal class ODBCDriverEditorViewModel : GenericSmartUIEditorViewModel<ODBCDriverEditorModel>
    {
        /// <summary>
        /// The same instance is returned by EditedModelAttributes for the object's whole life, so
        /// bindings stay attached; refreshes only reset its contents.
        /// </summary>
        private readonly ObservableList<ODBCAttributeEditorModel> _editedModelAttributes;
        private ODBCAttributeEditorModel _selectedEditedModelAttribute;

        /// <summary>
        /// The flyout's selection handler replaces this list with the grid's selected items.
        /// RemoveAttribute deletes these rows, while the single SelectedEditedModelAttribute only
        /// gates the commands.
        /// </summary>
        public List<ODBCAttributeEditorModel> SelectedEditedModelAttributes { get; set; } = new List<ODBCAttributeEditorModel>();

        public ODBCDriverEditorViewModel()
        {
            _editedModelAttributes = new ObservableList<ODBCAttributeEditorModel>();
            ShowODBCDriverTableCommand = new CommandDelegate(() => ShowODBCDriverTable());
            SelectFileCommand = new CommandDelegate(() => SelectFile());
            SelectSetupFileCommand = new CommandDelegate(() => SelectSetupFile());
            // Adding needs a selected driver with a Driver key; editing, removing and showing an
            // attribute also need a selected attribute.
            AddAttributeCommand = new CommandDelegate(() => AddAttribute(), () => SelectedModel?.Driver != null);
            EditAttributeCommand = new CommandDelegate(() => EditAttribute(), () => SelectedModel?.Driver != null && SelectedEditedModelAttribute != null);
            RemoveAttributeCommand = new CommandDelegate(() => RemoveAttribute(), () => SelectedModel?.Driver != null && SelectedEditedModelAttribute != null);
            ShowAttributeRowCommand = new CommandDelegate(() => ShowAttributeRow(), () => SelectedModel?.Driver != null && SelectedEditedModelAttribute != null);
        }

        public ICommand ShowODBCDriverTableCommand { get; private set; }
        public ICommand AddAttributeCommand { get; private set; }

        public ICommand EditAttributeCommand { get; private set; }

        public ICommand RemoveAttributeCommand { get; private set; }

        public ICommand SelectFileCommand { get; private set; }

        public ICommand SelectSetupFileCommand { get; private set; }
        public ICommand ShowAttributeRowCommand { get; private set; }


        public ODBCAttributeEditorModel SelectedEditedModelAttribute
        {
            get
            {
                return _selectedEditedModelAttribute;
            }
            set
            {
                _selectedEditedModelAttribute = value;
                OnPropertyChanged(nameof(SelectedEditedModelAttribute));
            }
        }

        public ObservableList<ODBCAttributeEditorModel> EditedModelAttributes => _editedModelAttributes;

        /// <summary>
        /// Changing the edited driver rebuilds the attribute list, so the list always belongs to
        /// the driver being edited.
        /// </summary>
        public override ODBCDriverEditorModel EditedModel
        {
            get => base.EditedModel;
            set
            {
                base.EditedModel = value;
                RefreshEditedModelAttributes();
            }
        }

        /// <summary>
        /// Sorted names from the Component column of the Component table, or null when there is no
        /// database or no such table. It is recomputed on each read.
        /// </summary>
        public IEnumerable<string> AllComponents =>
            MsiDatabaseManager.GetDatabase()?.FindTable("Component")?.Rows.Select(x => x["Component"].ValueAsString()).OrderBy(x => x).ToList().AsReadOnly();

        /// <summary>
        /// The dialog is pre-filled with the selected driver's key as the foreign key. On
        /// confirmation, a row is created in the ODBCAttribute table, which is found or initialised
        /// first, and filled with Driver_, Attribute and Value. The list is then rebuilt, and its
        /// last entry is selected.
        /// </summary>
        public void AddAttribute()
        {
            ODBCAttributeWindowViewModel vm = new ODBCAttributeWindowViewModel(new ODBCAttributeWindowModel() { ForeignKey = SelectedModel.Driver });
            WindowManager.CreateWindow<ODBCAttributeWindow>(vm);
            vm.ShowModalWindow();
            if (vm.Confirmed && vm.SelectedModel != null)
            {
                MsiDataTable odbcAttributeTable = MsiDatabaseUtils.FindOrInitPredefinedTable("ODBCAttribute");
                MsiDataRow attributeRow = odbcAttributeTable.CreateRow();
                attributeRow["Driver_"].Value = vm.SelectedModel.ForeignKey;
                attributeRow["Attribute"].Value = vm.SelectedModel.Attribute;
                attributeRow["Value"].Value = vm.SelectedModel.Value;
                odbcAttributeTable.AddRow(attributeRow);
                RefreshEditedModelAttributes();
                SelectedEditedModelAttribute = EditedModelAttributes.Last();
            }
        }

        /// <summary>
        /// The dialog is filled from the selected row's current values. On confirmation, only Value
        /// and Attribute are written back, so Driver_ stays unchanged. The rebuild replaces the
        /// list's models with new wrappers.
        /// </summary>
        public void EditAttribute()
        {
            ODBCAttributeWindowModel windowModel = new ODBCAttributeWindowModel();
            ODBCAttributeWindowViewModel vm = new ODBCAttributeWindowViewModel(windowModel);
            windowModel.ForeignKey = SelectedEditedModelAttribute.Row["Driver_"].ValueAsString();
            windowModel.Attribute = SelectedEditedModelAttribute.Row["Attribute"].ValueAsString();
            windowModel.Value = SelectedEditedModelAttribute.Row["Value"].ValueAsString();
            WindowManager.CreateWindow<ODBCAttributeWindow>(vm);
            vm.ShowModalWindow();
            if (vm.Confirmed && vm.SelectedModel != null && SelectedEditedModelAttribute.Row != null)
            {
                SelectedEditedModelAttribute.Row["Value"].Value = vm.SelectedModel.Value;
                SelectedEditedModelAttribute.Row["Attribute"].Value = vm.SelectedModel.Attribute;
                RefreshEditedModelAttributes();
            }
        }

        /// <summary>
        /// Deletes every row in SelectedEditedModelAttributes through the table of the single
        /// selected attribute's row, then rebuilds the list.
        /// </summary>
        public void RemoveAttribute()
        {
            SelectedEditedModelAttribute.Row.Table.DeleteRows(SelectedEditedModelAttributes.Select(x => x.Row).ToList());
            RefreshEditedModelAttributes();
        }

        /// <summary>
        /// The base editor uses this table name for the driver rows it manages.
        /// </summary>
        protected override string GetManagedTableName()
        {
            return "ODBCDriver";
        }
        
        /// <summary>
        /// Changes are committed first so HasErrors reflects them. A valid row is added only after
        /// its table has been added to the database if it was not yet there. The three standard
        /// actions are then registered with the given numbers, whether or not the row was added.
        /// </summary>
        protected override void InsertNew()
        {
            EditedModel.CommitChanges();
            if (!EditedModel.HasErrors)
            {
                if (!EditedModel.Row.Table.AddedToDatabase)
                {
                    EditedModel.Row.Table.Database.AddTable(EditedModel.Row.Table);
                }
                EditedModel.Row.Table.AddRow(EditedModel.Row);
            }

            DependencyManager.Find<CustomActionService>().AddStandartAction("InstallODBC", 5400);
            DependencyManager.Find<CustomActionService>().AddStandartAction("RemoveODBC", 2400);
            DependencyManager.Find<CustomActionService>().AddStandartAction("SetODBCFolders", 1100);
        }

        /// <summary>
        /// Raising the notification makes bound views re-read AllComponents, so components added
        /// since the last opening appear.
        /// </summary>
        protected override void OpenFlyout()
        {
            base.OpenFlyout();
            OnPropertyChanged(nameof(AllComponents));
        }

        protected override string GetLoadingDisplayValue()
        {
            return "Loading ODBC Driver Editor";
        }

        /// <summary>
        /// Does nothing when the database has no ODBCDriver table; otherwise it opens the table
        /// editor first and then selects the table by name.
        /// </summary>
        private void ShowODBCDriverTable()
        {
            MsiDataTable table = MsiDatabaseManager.GetDatabase().FindTable("ODBCDriver");
            if (table != null)
            {
                DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
                DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(table.TableName);
            }
        }

        /// <summary>
        /// The dialog starts from the current File value as a string. Only a confirmed, non-null
        /// choice is applied, through SetFileTarget.
        /// </summary>
        private void SelectFile()
        {
            SelectFileFromMsiViewModel vm = new SelectFileFromMsiViewModel(EditedModel.File.SafeToString(), true);
            WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(vm);
            vm.ShowModalWindow();
            if (vm.Confirmed && vm.SelectedFile != null)
            {
                EditedModel.SetFileTarget(vm.SelectedFile);
            }
        }

        /// <summary>
        /// Example: if the attribute rows have Driver_ values A, A and B and the edited driver is
        /// A, the list is reset to two wrappers. With no edited driver the list is cleared.
        /// </summary>
        private void RefreshEditedModelAttributes()
        {
            if (EditedModel != null)
            {
                MsiDataTable attributeTable = MsiDatabaseManager.GetDatabase().FindTable("ODBCAttribute");
                // When the attribute table is missing or empty the list is cleared.
                if (attributeTable.IsNotEmpty())
                {
                    // Matches rows whose Driver_ column equals the edited model's Driver key.
                    ICollection<MsiDataRow> filteredRows = attributeTable.FindRows().Where("Driver_", EditedModel.Driver).GetResultList();
                    if (filteredRows.IsNotEmpty())
                    {
                        IEnumerable<ODBCAttributeEditorModel> attributeModels = filteredRows.Select(x => new ODBCAttributeEditorModel(x));
                        EditedModelAttributes.Reset(attributeModels);
                    }
                    else
                    {
                        EditedModelAttributes.Clear();
                    }
                }
                else
                {
                    EditedModelAttributes.Clear();
                }
            }
            else
            {
                EditedModelAttributes.Clear();
            }
        }

        /// <summary>
        /// Works like SelectFile, but for the SetupFile value, and applies the choice through
        /// SetSetupFileTarget.
        /// </summary>
        private void SelectSetupFile()
        {
            SelectFileFromMsiViewModel vm = new SelectFileFromMsiViewModel(EditedModel.SetupFile.SafeToString(), true);
            WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(vm);
            vm.ShowModalWindow();
            if (vm.Confirmed && vm.SelectedFile != null)
            {
                EditedModel.SetSetupFileTarget(vm.SelectedFile);
            }
        }
        
        /// <summary>
        /// Jumps to the selected attribute's row in the table editor. The same conditions as the
        /// command's guard are checked again here.
        /// </summary>
        private void ShowAttributeRow()
        {
            if (SelectedModel != null &&
                SelectedModel.Row != null && 
                SelectedModel.Row.Table != null &&
                SelectedModel?.Driver != null &&
                SelectedEditedModelAttribute != null)
            {
                // Looks the row up again by its primary key in its own table, and that key is
                // later used to select it in the editor.
                MsiDataRow attributeRow = SelectedEditedModelAttribute.Row.Table.FindRows().Where(SelectedEditedModelAttribute.Row.PrimaryKey).GetSingleResult();
                string tableName = SelectedEditedModelAttribute.Row.Table.TableName;
                // The flyout is closed first so the table editor it would cover becomes visible.
                if (IsFlyoutOpened)
                {
                    IsFlyoutOpened = false;
                }
                DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
                // The table must be selected before the row, because the row is chosen by primary
                // key within the selected table.
                DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(tableName);
                DependencyManager.Find<TableEditorViewModel>().SetSelectedRow(attributeRow.PrimaryKey);
            }
        }
    }
}
