/*
 * Provides the editor behind the AppSearch screen, where each AppSearchModel ties one AppSearch
 * row to its matching RegLocator, DrLocator or Signature rows, sorted by the model's AppSearchType
 * into registry, directory and file lists. A flyout shows either a panel of add buttons or one of
 * three type-specific editors, with exactly one panel visible at a time. The Add commands open an
 * editor on a fresh model; the Insert commands validate it, make sure the tables exist, give every
 * row the same Signature key and write the rows. Database events from the managed table or the
 * three related tables refresh the models and re-raise the filtered lists, so the view follows
 * changes made anywhere else.
 */
using SelraTix.Commons;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Database.Events;
using SelraTix.Events;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using SelraTix.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace SelraTix.UI.AppSearch
{
    public class AppSearchEditorViewModel : GenericSmartUIEditorViewModel<AppSearchModel>
    {
        /// <summary>
        /// Tables whose rows feed the models' locator and signature data; a change in any of them
        /// forces every model to refresh, not just a list update.
        /// </summary>
        private static readonly IReadOnlyCollection<string> RelatedTables
            = (new List<string> { "Signature", "DrLocator", "RegLocator" })
                .AsReadOnly();

        /// <summary>
        /// The four panel flags below act as one choice: every Show* method first clears all of
        /// them through HideAllPanels and then sets one.
        /// </summary>
        private bool _isAppSearchAddButtonsVisible;
        private bool _isAppSearchRegistryEditorVisible;
        private bool _isAppSearchDirectoryEditorVisible;
        private bool _isAppSearchFileEditorVisible;

        /// <summary>
        /// Header text for the flyout, set by the same Show* methods that switch panels.
        /// </summary>
        private string _flyoutHeader;


        public AppSearchEditorViewModel()
        {
            // Remove is only enabled while a model is selected; the other commands have no
            // can-execute condition.
            RemoveSelectedCommand
                = new CommandDelegate(RemoveSelected, () => SelectedModel != null);

            AddNewAppSearchRegistryCommand
                = new CommandDelegate(AddNewAppSearchRegistry);

            InsertNewAppSearchRegistryCommand
                = new CommandDelegate(InsertNewAppSearchRegistry);

            AddNewAppSearchDirectoryCommand
                = new CommandDelegate(AddNewAppSearchDirectory);

            InsertNewAppSearchDirectoryCommand
                = new CommandDelegate(InsertNewAppSearchDirectory);

            AddNewAppSearchFileCommand
                = new CommandDelegate(AddNewAppSearchFile);

            InsertNewAppSearchFileCommand
                = new CommandDelegate(InsertNewAppSearchFile);

            SelectDirectoryCommand
                = new CommandDelegate(SelectDirectory);

            SelectFileCommand
                =  new CommandDelegate(SelectFile);

            CloseOrReturnFlyoutCommand
                = new CommandDelegate(CloseOrReturnFlyout);

            ShowAppSearchTableCommand
                = new CommandDelegate(ShowAppSearchTable);
        }


        public ICommand AddNewAppSearchRegistryCommand { get; private set; }
        public ICommand InsertNewAppSearchRegistryCommand { get; private set; }
        public ICommand RemoveAppSearchRegistryCommand { get; private set; }

        public ICommand AddNewAppSearchDirectoryCommand { get; private set; }
        public ICommand InsertNewAppSearchDirectoryCommand { get; private set; }
        public ICommand RemoveAppSearchDirectoryCommand { get; private set; }

        public ICommand AddNewAppSearchFileCommand { get; private set; }
        public ICommand InsertNewAppSearchFileCommand { get; private set; }
        public ICommand RemoveAppSearchFileCommand { get; private set; }


        public ICommand SelectDirectoryCommand { get; private set; }
        public ICommand SelectFileCommand { get; private set; }

        public ICommand CloseOrReturnFlyoutCommand { get; private set; }
        public ICommand ShowAppSearchTableCommand { get; private set; }
        

        /// <summary>
        /// Builds a new list on each read, so a property-changed notification hands the binding a
        /// fresh snapshot of Models. Models whose type is None appear in none of the three lists.
        /// </summary>
        public List<AppSearchModel> AppSearchRegistryModels
        {
            get { return Models.Where(x => x.AppSearchType == AppSearchType.Registry).ToList(); }
        }
        
        public List<AppSearchModel> AppSearchDirectoryModels
        {
            get { return Models.Where(x => x.AppSearchType == AppSearchType.Directory).ToList(); }
        }
        
        public List<AppSearchModel> AppSearchFileModels
        {
            get { return Models.Where(x => x.AppSearchType == AppSearchType.File).ToList(); }
        }
        
        /// <summary>
        /// Choices for the registry root come from the cell-value lookup configuration for
        /// RegLocator.Root; all matching lookups are flattened into one read-only list, rebuilt on
        /// each read.
        /// </summary>
        public IEnumerable<StaticValue> RegistryRootValues
        {
            get
            {
                return DependencyManager.Find<CellValueLookupConfig>()
                                        .GetStaticValueLookups("RegLocator", "Root")
                                        .SelectMany(x => x.Values)
                                        .ToList()
                                        .AsReadOnly();
            }
        }
        
        public bool IsAppSearchAddButtonsVisible
        {
            get { return _isAppSearchAddButtonsVisible; }
            set { SetProperty(ref _isAppSearchAddButtonsVisible, value); }
        }
        
        public bool IsAppSearchRegistryEditorVisible
        {
            get { return _isAppSearchRegistryEditorVisible; }
            set { SetProperty(ref _isAppSearchRegistryEditorVisible, value); }
        }
        
        public bool IsAppSearchDirectoryEditorVisible
        {
            get { return _isAppSearchDirectoryEditorVisible; }
            set { SetProperty(ref _isAppSearchDirectoryEditorVisible, value); }
        }
        
        public bool IsAppSearchFileEditorVisible
        {
            get { return _isAppSearchFileEditorVisible; }
            set { SetProperty(ref _isAppSearchFileEditorVisible, value); }
        }

        public string FlyoutHeader
        {
            get { return _flyoutHeader; }
            set { SetProperty(ref _flyoutHeader, value); }
        }


        #region Event Listeners

        /// <summary>
        /// Every handler in this region follows one pattern: work out which table names the event
        /// touched, refresh all models if any related table is among them, then re-raise the three
        /// filtered lists if the managed or a related table was touched.
        /// </summary>
        public override void OnTableAdded(TableAddedEvent appEvent)
        {
            base.OnTableAdded(appEvent);

            bool isManagedTableAffected        = appEvent.Table.TableName.Equals(GetManagedTableName());
            bool isRelatedTableAffected        = RelatedTables.Contains(appEvent.Table.TableName);
        
            // A model reads data from the related tables, so a change there can change its content
            // or type even though the AppSearch row itself is unchanged; refreshing first makes
            // the lists below filter on current values.
            if (isRelatedTableAffected)
            {
                Models.ForEach(x => x.Refresh());
            }
        
            if (isManagedTableAffected || isRelatedTableAffected)
            {
                OnPropertyChanged(() => AppSearchDirectoryModels);
                OnPropertyChanged(() => AppSearchRegistryModels);
                OnPropertyChanged(() => AppSearchFileModels);
            }
        }

        public override void OnTableImported(TableImportedEvent appEvent)
        {
            base.OnTableImported(appEvent);

            bool isManagedTableAffected        = appEvent.Table.TableName.Equals(GetManagedTableName());
            bool isRelatedTableAffected        = RelatedTables.Contains(appEvent.Table.TableName);
        
            if (isRelatedTableAffected)
            {
                Models.ForEach(x => x.Refresh());
            }
        
            if (isManagedTableAffected || isRelatedTableAffected)
            {
                OnPropertyChanged(() => AppSearchDirectoryModels);
                OnPropertyChanged(() => AppSearchRegistryModels);
                OnPropertyChanged(() => AppSearchFileModels);
            }
        }

        public override void OnTableDropped(TableDroppedEvent appEvent)
        {
            base.OnTableDropped(appEvent);

            bool isManagedTableAffected        = appEvent.Table.TableName.Equals(GetManagedTableName());
            bool isRelatedTableAffected        = RelatedTables.Contains(appEvent.Table.TableName);
        
            if (isRelatedTableAffected)
            {
                Models.ForEach(x => x.Refresh());
            }
        
            if (isManagedTableAffected || isRelatedTableAffected)
            {
                OnPropertyChanged(() => AppSearchDirectoryModels);
                OnPropertyChanged(() => AppSearchRegistryModels);
                OnPropertyChanged(() => AppSearchFileModels);
            }
        }

        /// <summary>
        /// A single event can carry rows from several tables, so the distinct table names are
        /// gathered first and checked against both the managed name and the related set.
        /// </summary>
        public override void OnRowsAdded(RowsAddedEvent appEvent)
        {
            base.OnRowsAdded(appEvent);

            var affectedTableNames = appEvent.AddedRows.Select(x => x.Table.TableName).Distinct().ToList();
            
            bool isManagedTableAffected        = affectedTableNames.Contains(GetManagedTableName());
            // True when at least one of the added rows belongs to Signature, DrLocator or
            // RegLocator.
            bool isRelatedTableAffected        = affectedTableNames.ContainsAtLeastOne(RelatedTables);
        
            if (isRelatedTableAffected)
            {
                Models.ForEach(x => x.Refresh());
            }
        
            if (isManagedTableAffected || isRelatedTableAffected)
            {
                OnPropertyChanged(() => AppSearchDirectoryModels);
                OnPropertyChanged(() => AppSearchRegistryModels);
                OnPropertyChanged(() => AppSearchFileModels);
            }
        }

        public override void OnRowsDeleted(RowsDeletedEvent appEvent)
        {
            base.OnRowsDeleted(appEvent);

            var affectedTableNames = appEvent.DeletedRows.Select(x => x.Table.TableName).Distinct().ToList();
            
            bool isManagedTableAffected        = affectedTableNames.Contains(GetManagedTableName());
            bool isRelatedTableAffected        = affectedTableNames.ContainsAtLeastOne(RelatedTables);
        
            if (isRelatedTableAffected)
            {
                Models.ForEach(x => x.Refresh());
            }
        
            if (isManagedTableAffected || isRelatedTableAffected)
            {
                OnPropertyChanged(() => AppSearchDirectoryModels);
                OnPropertyChanged(() => AppSearchRegistryModels);
                OnPropertyChanged(() => AppSearchFileModels);
            }
        }

        /// <summary>
        /// The row removed by a key change identifies the table, on the basis that the old and new
        /// rows belong to the same table.
        /// </summary>
        public override void OnPrimaryKeyModified(PrimaryKeyModifiedEvent appEvent)
        {
            base.OnPrimaryKeyModified(appEvent);

            bool isManagedTableAffected        = appEvent.DeletedRow.Table.TableName.Equals(GetManagedTableName());
            bool isRelatedTableAffected        = RelatedTables.Contains(appEvent.DeletedRow.Table.TableName);
        
            if (isRelatedTableAffected)
            {
                Models.ForEach(x => x.Refresh());
            }
        
            if (isManagedTableAffected || isRelatedTableAffected)
            {
                OnPropertyChanged(() => AppSearchDirectoryModels);
                OnPropertyChanged(() => AppSearchRegistryModels);
                OnPropertyChanged(() => AppSearchFileModels);
            }
        }

        public override void OnRowModified(RowModifiedEvent appEvent)
        {
            base.OnRowModified(appEvent);

            bool isManagedTableAffected        = appEvent.DataObject.Table.TableName.Equals(GetManagedTableName());
            bool isRelatedTableAffected        = RelatedTables.Contains(appEvent.DataObject.Table.TableName);
        
            if (isRelatedTableAffected)
            {
                Models.ForEach(x => x.Refresh());
            }
        
            if (isManagedTableAffected || isRelatedTableAffected)
            {
                OnPropertyChanged(() => AppSearchDirectoryModels);
                OnPropertyChanged(() => AppSearchRegistryModels);
                OnPropertyChanged(() => AppSearchFileModels);
            }
        }

        /// <summary>
        /// Unlike the other row handlers, a bulk cell update only re-raises the lists and does not
        /// call Refresh on the models.
        /// </summary>
        public override void OnBulkCellUpdateEvent(BulkCellUpdateEvent @event)
        {
            base.OnBulkCellUpdateEvent(@event);

            var affectedTableNames            = @event.ModifiedCells.Select(x => x.TableName).Distinct().ToList();

            bool isManagedTableAffected        = affectedTableNames.Contains(GetManagedTableName());
            bool isRelatedTableAffected        = affectedTableNames.ContainsAtLeastOne(RelatedTables);

            if (isManagedTableAffected || isRelatedTableAffected)
            {
                OnPropertyChanged(() => AppSearchDirectoryModels);
                OnPropertyChanged(() => AppSearchRegistryModels);
                OnPropertyChanged(() => AppSearchFileModels);
            }
        }

        /// <summary>
        /// Opening, changing or closing the database replaces the whole model set, so the lists are
        /// re-raised without any table check.
        /// </summary>
        public override void OnDatabaseOpened(DatabaseOpenedEvent appEvent)
        {
            base.OnDatabaseOpened(appEvent);

            OnPropertyChanged(() => AppSearchDirectoryModels);
            OnPropertyChanged(() => AppSearchRegistryModels);
            OnPropertyChanged(() => AppSearchFileModels);
        }

        public override void OnDatabaseChanged()
        {
            base.OnDatabaseChanged();

            OnPropertyChanged(() => AppSearchDirectoryModels);
            OnPropertyChanged(() => AppSearchRegistryModels);
            OnPropertyChanged(() => AppSearchFileModels);
        }

        public override void OnDatabaseClosed()
        {
            base.OnDatabaseClosed();

            OnPropertyChanged(() => AppSearchDirectoryModels);
            OnPropertyChanged(() => AppSearchRegistryModels);
            OnPropertyChanged(() => AppSearchFileModels);
        }

        #endregion

        #region Editor Logic

        /// <summary>
        /// Starting a new entry always begins at the add-buttons panel, where the user picks
        /// registry, directory or file.
        /// </summary>
        protected override void StartAddNew()
        {
            ShowAppSearchAddButtons();

            OpenFlyout();
        }

        /// <summary>
        /// After the base prepares the new model, the flyout is put back on the add-buttons panel.
        /// </summary>
        protected override void InitNewModelForEditing()
        {
            base.InitNewModelForEditing();

            ShowAppSearchAddButtons();
        }

        /// <summary>
        /// New entries are never inserted through this generic path; they go through the registry,
        /// directory and file Insert commands, which write several rows together.
        /// </summary>
        protected override void InsertNew()
        {
            throw new NotSupportedException("App Search model is put together from 3 other sub modles so this method should not be used");
        }

        /// <summary>
        /// Needs SelectedModel to be set. A model of type None has no locator rows yet, so it gets
        /// the add-buttons panel and is not put into edit; any other type opens its matching editor
        /// with the model in edit.
        /// </summary>
        protected override void EditSelected()
        {
            if (SelectedModel.AppSearchType == Msi.Builder.AppSearchType.None)
            {
                ShowAppSearchAddButtons();
            }
            else
            {
                if (SelectedModel.AppSearchType == Msi.Builder.AppSearchType.Registry) { ShowAppSearchRegistryEditor(); }
                else if (SelectedModel.AppSearchType == Msi.Builder.AppSearchType.Directory) { ShowAppSearchDirectoryEditor(); }
                else if (SelectedModel.AppSearchType == Msi.Builder.AppSearchType.File) { ShowAppSearchFileEditor(); }
            
                Edit(SelectedModel);    
            }
        
            OpenFlyout();
        }

        /// <summary>
        /// Works on a copy of SelectedModels because each DeleteRow can raise row events that
        /// change the selection while the loop runs. Supporting rows are deleted before the
        /// AppSearch row of the same model.
        /// </summary>
        protected void RemoveSelected()
        {
            foreach (var model in SelectedModels.ToList())
            {
                if (model.AppSearchType == AppSearchType.None)
                {
                    model.AppSearchRow.Table.DeleteRow(model.AppSearchRow);
                }
                else if (model.AppSearchType == AppSearchType.Registry)
                {
                    model.RegLocatorRow.Table.DeleteRow(model.RegLocatorRow);
                    model.AppSearchRow.Table.DeleteRow(model.AppSearchRow);
                }
                else if (model.AppSearchType == AppSearchType.Directory)
                {
                    model.DrLocatorRow.Table.DeleteRow(model.DrLocatorRow);
                    model.AppSearchRow.Table.DeleteRow(model.AppSearchRow);
                }
                else if (model.AppSearchType == AppSearchType.File)
                {
                    // A file search owns three rows: its Signature row, its DrLocator row and the
                    // AppSearch row.
                    model.SignatureRow.Table.DeleteRow(model.SignatureRow);
                    model.DrLocatorRow.Table.DeleteRow(model.DrLocatorRow);
                    model.AppSearchRow.Table.DeleteRow(model.AppSearchRow);
                }
            }
        }

        /// <summary>
        /// Resetting to the add-buttons panel before the base closes means the next opening starts
        /// there, not inside a type-specific editor.
        /// </summary>
        protected override void BeforeCloseFlyout()
        {
            ShowAppSearchAddButtons();

            base.BeforeCloseFlyout();
        }

        /// <summary>
        /// Returns null when no database is open, so callers can receive no model.
        /// </summary>
        protected override AppSearchModel InitNewModel()
        {
            if (!MsiDatabaseManager.IsDatabaseOpened())
            {
                return null; 
            }

            // An AppSearch row with type None has no locator rows yet; while it is selected it is
            // reused, so repeated Add clicks do not pile up bare rows.
            if (SelectedModel != null && SelectedModel.AppSearchType == AppSearchType.None)
            {
                return SelectedModel;
            }

            // The AppSearch table is created from its predefined definition when missing, so there
            // is always a table to build a row from.
            var appSearchTable = MsiDatabaseManager.GetDatabase().FindTable("AppSearch");

            if (appSearchTable == null)
            {
                appSearchTable = MsiDatabaseManager.GetDatabase().CreatePredefinedTable("AppSearch");
            }

            // The row is only created here; the Insert commands later decide whether to add it to
            // the table, going by its AddedToTable flag.
            return InstantiateModel(appSearchTable.CreateRow());
        }

        /// <summary>
        /// Picks the list that matches the visible editor, so the saved index is read against the
        /// list the user was looking at; with no editor visible the full Models list is used.
        /// </summary>
        protected void RestoreSelectionWhenSelectedModelDeleted(int beforeSelectedIndex)
        {
            ICollection<AppSearchModel> models;

            if (IsAppSearchRegistryEditorVisible)
            {
                models = AppSearchRegistryModels;
            }
            else if (IsAppSearchDirectoryEditorVisible)
            {
                models = AppSearchDirectoryModels;
            }
            else if (IsAppSearchFileEditorVisible)
            {
                models = AppSearchFileModels;
            }
            else
            {
                models = Models;
            }

            RestoreSelectionWhenSelectedModelDeleted(beforeSelectedIndex, models);
        }

        /// <summary>
        /// Each filtered list also keeps SelectedModel whatever its type, so a new model of type
        /// None still gets a real index. IndexOf gives -1 when the selection is null or not in the
        /// list.
        /// </summary>
        protected override int GetSelectedModelIndex()
        {
            List<AppSearchModel> models;

            if (IsAppSearchRegistryEditorVisible)
            {
                models = Models.Where(x => x.AppSearchType == AppSearchType.Registry || x.Equals(SelectedModel)).ToList();
            }
            else if (IsAppSearchDirectoryEditorVisible)
            {
                models = Models.Where(x => x.AppSearchType == AppSearchType.Directory || x.Equals(SelectedModel)).ToList();
            }
            else if (IsAppSearchFileEditorVisible)
            {
                models = Models.Where(x => x.AppSearchType == AppSearchType.File || x.Equals(SelectedModel)).ToList();
            }
            else
            {
                models = Models.ToList();
            }

            return models.IndexOf(SelectedModel);
        }

        protected override string GetManagedTableName()
        {
            return "AppSearch";
        }

        protected override string GetLoadingDisplayValue()
        {
            return "Loading AppSearch Editor";
        }

        #endregion

        #region Flyout Custom Button Data Logic

        /// <summary>
        /// Inside a type editor this button acts as Back and returns to the add-buttons panel; only
        /// from the add-buttons panel does it close the flyout.
        /// </summary>
        private void CloseOrReturnFlyout()
        {
            if (IsAppSearchRegistryEditorVisible || IsAppSearchDirectoryEditorVisible || IsAppSearchFileEditorVisible)
            {
                IsAppSearchRegistryEditorVisible = false;
                IsAppSearchDirectoryEditorVisible = false;
                IsAppSearchFileEditorVisible = false;
                    
                ShowAppSearchAddButtons();
            }
            else
            {
                IsFlyoutOpened = false;
            }
        }

        private void ShowAppSearchAddButtons()
        {
            HideAllPanels();
            IsAppSearchAddButtonsVisible = true;
            FlyoutHeader = "App Search";
        }

        private void ShowAppSearchRegistryEditor()
        {
            HideAllPanels();
            IsAppSearchRegistryEditorVisible = true;
            FlyoutHeader = "App Search Registry";
        }

        private void ShowAppSearchDirectoryEditor()
        {
            HideAllPanels();
            IsAppSearchDirectoryEditorVisible = true;
            FlyoutHeader = "App Search Directory";
        }

        private void ShowAppSearchFileEditor()
        {
            HideAllPanels();
            IsAppSearchFileEditorVisible = true;
            FlyoutHeader = "App Search File";
        }

        /// <summary>
        /// Also resets the header, so a Show* method that did not set its own header would leave
        /// the generic title.
        /// </summary>
        private void HideAllPanels()
        {
            IsAppSearchAddButtonsVisible = false;
            IsAppSearchRegistryEditorVisible = false;
            IsAppSearchDirectoryEditorVisible = false;
            IsAppSearchFileEditorVisible = false;
            FlyoutHeader = "App Search";
        }

        #endregion

        #region Insert New Logic

        /// <summary>
        /// Shows the registry editor and puts a fresh model into edit, then raises the edit-mode
        /// flags so the bound controls update.
        /// </summary>
        private void AddNewAppSearchRegistry()
        {
            ShowAppSearchRegistryEditor();
            AddNewAppSearchCommonPart();

            OnPropertyChanged(() => IsEditMode);
            OnPropertyChanged(() => IsEditModeInversed);
        }

        /// <summary>
        /// Nothing is written when validation leaves errors on the model; the flyout stays open
        /// with the errors shown.
        /// </summary>
        private void InsertNewAppSearchRegistry()
        {
            EditedModel.ValidateRegistryAppSearch();

            if (!EditedModel.HasErrors)
            {
                // Each of the three tables is added to the database if it is not there yet, taking
                // the edited row's own table as the one to add.
                var appSearchTable  = AddPredefinedTableIfRequired(EditedModel.AppSearchRow.Table);
                var regLocatorTable = AddPredefinedTableIfRequired(EditedModel.RegLocatorRow.Table);
                var signatureTable  = AddPredefinedTableIfRequired(EditedModel.SignatureRow.Table);
                
                EditedModel.CommitChanges();

                // AddedToTable tells editing apart from creating: an existing AppSearch row keeps
                // its Signature key, and only the RegLocator row is rewritten under that key.
                if (EditedModel.AppSearchRow.AddedToTable)
                {
                    EditedModel.RegLocatorRow["Signature_"].Value = EditedModel.Signature;
                    InsertSupportingAppSearchRow(regLocatorTable, EditedModel.RegLocatorRow, "Signature_", EditedModel.Signature);
                    
                    SelectedModel = EditedModel;
                }
                else
                {
                    // A new entry gets a key that is unique in the AppSearch Signature_ column,
                    // built from the given prefix, and that key is then copied into each row of
                    // the entry.
                    var generatedKey = MsiDatabaseUtils.GenerateUniqueKey(appSearchTable, "Signature_", "AppSearchSignature");
                    
                    EditedModel.AppSearchRow["Signature_"].Value = generatedKey;
                    EditedModel.RegLocatorRow["Signature_"].Value = generatedKey;
                    
                    InsertSupportingAppSearchRow(regLocatorTable, EditedModel.RegLocatorRow, "Signature_", generatedKey);
                    
                    // The supporting row is added before the AppSearch row, so when the AppSearch
                    // row's add event fires, the locator row with the same key is already in its
                    // table.
                    appSearchTable.AddRow(EditedModel.AppSearchRow);
                }

                // Registers the standard AppSearch action with the value 100 after each successful
                // insert.
                DependencyManager.Find<CustomActionService>().AddStandartAction("AppSearch", 100);
                // Selects the last model in Models; this also replaces the selection set just
                // above on the edit path.
                SelectModelAfterInsert();
            }
        }

        private void AddNewAppSearchDirectory()
        {
            ShowAppSearchDirectoryEditor();
            AddNewAppSearchCommonPart();
        }

        /// <summary>
        /// Follows the same steps as the registry insert with a DrLocator row, but here the keys
        /// are written before CommitChanges runs.
        /// </summary>
        private void InsertNewAppSearchDirectory()
        {
            EditedModel.ValidateDirectoryAppSearch();

            if (!EditedModel.HasErrors)
            {
                var appSearchTable  = AddPredefinedTableIfRequired(EditedModel.AppSearchRow.Table);
                var drLocatorTable  = AddPredefinedTableIfRequired(EditedModel.DrLocatorRow.Table);
                var signatureTable  = AddPredefinedTableIfRequired(EditedModel.SignatureRow.Table);
                
                // On the edit path the DrLocator row takes the existing Signature key from the
                // model before the changes are committed and the row is replaced.
                if (EditedModel.AppSearchRow.AddedToTable)
                {
                    EditedModel.DrLocatorRow["Signature_"].Value = EditedModel.Signature;
                    EditedModel.CommitChanges();
                    InsertSupportingAppSearchRow(drLocatorTable, EditedModel.DrLocatorRow, "Signature_", EditedModel.Signature);

                    SelectedModel = EditedModel;
                }
                else
                {
                    var generatedKey = MsiDatabaseUtils.GenerateUniqueKey(appSearchTable, "Signature_", "AppSearchSignature");
                    
                    EditedModel.AppSearchRow["Signature_"].Value = generatedKey;
                    EditedModel.DrLocatorRow["Signature_"].Value = generatedKey;
                    EditedModel.CommitChanges();
                    InsertSupportingAppSearchRow(drLocatorTable, EditedModel.DrLocatorRow, "Signature_", generatedKey);

                    appSearchTable.AddRow(EditedModel.AppSearchRow);
                }

                DependencyManager.Find<CustomActionService>().AddStandartAction("AppSearch", 100);
                SelectModelAfterInsert();
            }
        }

        /// <summary>
        /// Puts the fresh model into edit before the file editor is shown, then raises the
        /// edit-mode flags.
        /// </summary>
        private void AddNewAppSearchFile()
        {
            AddNewAppSearchCommonPart();
            ShowAppSearchFileEditor();

            OnPropertyChanged(() => IsEditMode);
            OnPropertyChanged(() => IsEditModeInversed);
        }

        /// <summary>
        /// A file search writes a DrLocator row for the folder and a Signature row for the file,
        /// both keyed by the same signature as the AppSearch row.
        /// </summary>
        private void InsertNewAppSearchFile()
        {
            EditedModel.ValidateFileAppSearch();

            if (!EditedModel.HasErrors)
            {
                var appSearchTable  = AddPredefinedTableIfRequired(EditedModel.AppSearchRow.Table);
                var drLocatorTable  = AddPredefinedTableIfRequired(EditedModel.DrLocatorRow.Table);
                var signatureTable  = AddPredefinedTableIfRequired(EditedModel.SignatureRow.Table);
                
                EditedModel.CommitChanges();

                // The Signature table keys on the column Signature, while DrLocator and AppSearch
                // use Signature_, so the two supporting inserts look up different column names.
                if (EditedModel.AppSearchRow.AddedToTable)
                {
                    EditedModel.DrLocatorRow["Signature_"].Value = EditedModel.Signature;
                    EditedModel.SignatureRow["Signature"].Value = EditedModel.Signature;

                    InsertSupportingAppSearchRow(drLocatorTable, EditedModel.DrLocatorRow, "Signature_", EditedModel.Signature);
                    InsertSupportingAppSearchRow(signatureTable, EditedModel.SignatureRow, "Signature", EditedModel.Signature);

                    SelectedModel = EditedModel;
                }
                else
                {
                    // The generated key goes into all three rows, for example into
                    // AppSearch.Signature_, DrLocator.Signature_ and Signature.Signature, so the
                    // three rows stay linked.
                    var generatedKey = MsiDatabaseUtils.GenerateUniqueKey(appSearchTable, "Signature_", "AppSearchSignature");
                    
                    EditedModel.AppSearchRow["Signature_"].Value = generatedKey;
                    EditedModel.DrLocatorRow["Signature_"].Value = generatedKey;
                    EditedModel.SignatureRow["Signature"].Value = generatedKey;
                    
                    InsertSupportingAppSearchRow(drLocatorTable, EditedModel.DrLocatorRow, "Signature_", generatedKey);
                    InsertSupportingAppSearchRow(signatureTable, EditedModel.SignatureRow, "Signature", generatedKey);

                    appSearchTable.AddRow(EditedModel.AppSearchRow);
                }

                DependencyManager.Find<CustomActionService>().AddStandartAction("AppSearch", 100);
                SelectModelAfterInsert();
            }
        }

        /// <summary>
        /// Clears the selection before building the model, because InitNewModel would otherwise
        /// hand back a selected model of type None instead of a new row.
        /// </summary>
        private void AddNewAppSearchCommonPart()
        {
            // The backing field is assigned directly instead of through the SelectedModel setter,
            // and the change notification is raised by hand.
            _selectedModel = null;
            OnPropertyChanged(() => SelectedModel);
            
            Edit(InitNewModel());
        }

        /// <summary>
        /// Relies on the newly inserted model being last in Models; Last throws
        /// InvalidOperationException when Models is empty.
        /// </summary>
        private void SelectModelAfterInsert()
        {
            SelectedModel = Models.Last();
        }

        /// <summary>
        /// Opens a modal dialog of the directories in the MSI, starting from the edited model's
        /// current path; the path only changes when the user confirms.
        /// </summary>
        private void SelectDirectory()
        {
            var viewModel = new SelectDirectoryFromMsiViewModel(EditedModel.Path, true);

            WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(viewModel, true, false);
            viewModel.ShowModalWindow();

            if (viewModel.Confirmed)
            {
                EditedModel.SetPath(viewModel.SelectedDirectory);
            }
        }

        /// <summary>
        /// Pending edits are cancelled first, and then the file name and folder are set, so both
        /// chosen values remain.
        /// </summary>
        private void SelectFile()
        {
            var path = WindowManager.OpenFileDialog(string.Empty, string.Empty);

            // An empty path, as after a cancelled dialog, leaves the model untouched. Otherwise a
            // path such as C:\Tools\app.exe is split into FileName app.exe and Path C:\Tools.
            if (path.IsNotEmpty())
            {
                EditedModel.CancelChanges();
                EditedModel.FileName = System.IO.Path.GetFileName(path);
                EditedModel.Path = System.IO.Path.GetDirectoryName(path);
            }
        }

        #endregion

        #region Insert New Logic Support

        /// <summary>
        /// Looks the table up by name in the open database and adds the given table only when none
        /// is found. The table passed in is returned in both cases, not the one found.
        /// </summary>
        private MsiDataTable AddPredefinedTableIfRequired(MsiDataTable editedTable)
        {
            var table = MsiDatabaseManager.GetDatabase().FindTable(editedTable.TableName);

            if (table == null)
            {
                MsiDatabaseManager.GetDatabase().AddTable(editedTable);
            }

            return editedTable;
        }

        /// <summary>
        /// Deletes any row already keyed by this signature before adding the new one, so saving an
        /// edited entry again replaces its supporting row rather than adding a second one.
        /// </summary>
        private void InsertSupportingAppSearchRow(MsiDataTable table, MsiDataRow row, string signatureColumnName, string signature)
        {
            var oldRow = table.FindRows().Where(signatureColumnName, signature).GetSingleResult();
                
            if (oldRow != null)
            {
                table.DeleteRow(oldRow);
            }

            table.AddRow(row);
        }

        #endregion

        #region Delete Logic Support

        /// <summary>
        /// Chooses the next selection after a delete from the list that was on screen, using the
        /// index the selection had before the delete.
        /// </summary>
        private void RestoreSelectionWhenSelectedModelDeleted(int beforeSelectedIndex, ICollection<AppSearchModel> models)
        {
                var count = models.Count;

                // An empty list or a selection that was not in the list leads to a fresh new
                // model, which can itself be null when no database is open.
                if (count == 0 || beforeSelectedIndex == -1)
                {
                    SelectedModel = InitNewModel();
                }
                else if (beforeSelectedIndex >= count)
                {
                    // The deleted model was last: with 3 models left and a saved index of 3, index
                    // 2, the new last one, gets selected.
                    SelectedModel = models.Last();
                }
                else if (beforeSelectedIndex >= 0)
                {
                    // Otherwise the model that now holds the old index, the one that followed the
                    // deleted model, gets selected. Indices below -1 match no branch and leave the
                    // selection as it was.
                    SelectedModel = models.ElementAt(beforeSelectedIndex);
                }
        }

        #endregion

        #region Show this table

        /// <summary>
        /// Switches the main window to the table editor and selects the AppSearch table; does
        /// nothing while the table does not exist.
        /// </summary>
        private void ShowAppSearchTable()
        {
            var table = MsiDatabaseManager.GetDatabase().FindTable("AppSearch");

            if (table != null)
            {
                DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
                DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(table.TableName);
            }
        }

        #endregion
    }
}
