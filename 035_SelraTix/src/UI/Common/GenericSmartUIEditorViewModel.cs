using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Database.Events;
using SelraTix.Events;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.UI.AdvancedEditor;

namespace SelraTix.ViewModels
{
    /// <summary>
    /// Base of the Smart UI editor view models: one model per row of the managed table (Models),
    /// kept in step with the open database through the application events; the selected model is
    /// the one edited (a blank new model when nothing is selected), in the view or in the flyout.
    /// </summary>
    public abstract class GenericSmartUIEditorViewModel<TModel> : NotifyPropertyChangedSupport
        where TModel : GenericSmartUIEditorModel
    {
        protected TModel _selectedModel;
        private TModel _editedModel;
        private bool _isFlyoutOpened;
        private bool _isViewSelected;

        protected GenericSmartUIEditorViewModel()
        {
            AddNewCommand = new CommandDelegate(StartAddNew, MsiDatabaseManager.IsDatabaseOpened);
            EditSelectedCommand = new CommandDelegate(EditSelected, () => SelectedModel != null);
            InsertNewCommand = new CommandDelegate(ValidateAndInsertNew, CanInsertNew);
            RemoveSelectedCommand = new AsyncCommandDelegate(RemoveSelectedAsync, () => SelectedModel != null);
            ShowTableRowCommand = new CommandDelegate(ShowTableRow, () => SelectedModel != null);
            CloseFlyoutCommand = new CommandDelegate(() => IsFlyoutOpened = false);
            Models.CollectionChanged += (sender, args) => OnPropertyChanged(nameof(SelectedTableRows));
        }

        public ICommand AddNewCommand { get; protected set; }

        public ICommand EditSelectedCommand { get; protected set; }

        public ICommand InsertNewCommand { get; protected set; }

        public ICommand RemoveSelectedCommand { get; protected set; }

        public ICommand ShowTableRowCommand { get; protected set; }

        public ICommand CloseFlyoutCommand { get; protected set; }

        public ObservableList<TModel> Models { get; } = new ObservableList<TModel>();

        /// <summary>
        /// The rows of the models (the compact views list them).
        /// </summary>
        public IEnumerable<MsiDataRow> SelectedTableRows => Models.Where(model => model.Row != null).Select(model => model.Row).ToList();

        /// <summary>
        /// The rows selected in a list (multi-selection); empty when one model is edited alone.
        /// </summary>
        public ObservableList<TModel> SelectedModels { get; } = new ObservableList<TModel>();

        public TModel SelectedModel
        {
            get => _selectedModel;
            set
            {
                SetProperty(ref _selectedModel, value);
                if (value != null)
                {
                    EditedModel = value;
                }

                OnEditModeChanged();
            }
        }

        public virtual TModel EditedModel
        {
            get => _editedModel;
            set
            {
                SetProperty(ref _editedModel, value);
                OnEditModeChanged();
            }
        }

        /// <summary>
        /// True while an existing entry (one of Models) is edited, false for a new one.
        /// </summary>
        public bool IsEditMode => EditedModel != null && Models.Contains(EditedModel);

        public bool IsEditModeInversed => !IsEditMode;

        public bool IsFlyoutOpened
        {
            get => _isFlyoutOpened;
            set
            {
                if (!value && _isFlyoutOpened)
                {
                    BeforeCloseFlyout();
                }

                SetProperty(ref _isFlyoutOpened, value);
            }
        }

        /// <summary>
        /// True while the advanced editor shows one editor at a time rather than all of them.
        /// </summary>
        public bool IsSingleEditorView => DependencyManager.Find<AdvancedEditorViewModel>()?.ViewType == AdvancedEditorViewType.Single;

        public virtual bool IsViewSelected
        {
            get => _isViewSelected;
            set => SetProperty(ref _isViewSelected, value);
        }

        #region Event listeners

        [EventListener(Event = typeof(DatabaseOpenedEvent))]
        public virtual void OnDatabaseOpened(DatabaseOpenedEvent appEvent)
        {
            new Action(() =>
            {
                appEvent.ProgressCallback?.SetMessage(GetLoadingDisplayValue());
                Models.Reset(LoadModels());
                appEvent.ProgressCallback?.AddProcessed();

                InitNewModelForEditing();
            }).RunOnUIThread();
        }

        [EventListener(Event = typeof(DatabaseClosedEvent))]
        public virtual void OnDatabaseClosed()
        {
            new Action(() =>
            {
                IsFlyoutOpened = false;
                SelectedModels.Clear();
                Models.Clear();
                _selectedModel = null;
                OnPropertyChanged(nameof(SelectedModel));
                EditedModel = null;
            }).RunOnUIThread();
        }

        /// <summary>
        /// The whole database changed under the editor (transform, merge, refresh, template…):
        /// the models are read again.
        /// </summary>
        [EventListener(Event = typeof(DatabaseRefreshedEvent))]
        [EventListener(Event = typeof(DatabaseCleanedEvent))]
        [EventListener(Event = typeof(TransformCreatedEvent))]
        [EventListener(Event = typeof(TransformAppliedEvent))]
        [EventListener(Event = typeof(TransformRemovedEvent))]
        [EventListener(Event = typeof(MergeModuleAppliedEvent))]
        [EventListener(Event = typeof(TemplateAppliedEvent))]
        public virtual void OnDatabaseChanged()
        {
            new Action(() =>
            {
                Models.Reset(LoadModels());

                InitNewModelForEditing();
            }).RunOnUIThread();
        }

        [EventListener(Event = typeof(DirectoriesAndFilesModifiedEvent))]
        public virtual void OnDirectoriesAndFilesModifiedEvent()
        {
            Models.Refresh();
        }

        [EventListener(Event = typeof(BulkCellUpdateEvent))]
        public virtual void OnBulkCellUpdateEvent(BulkCellUpdateEvent @event)
        {
            new Action(() =>
            {
                if (@event.ModifiedCells.Select(x => x.TableName).Contains(GetManagedTableName()))
                {
                    Models.Reset(LoadModels());
                }
            }).RunOnUIThread();
        }

        [EventListener(Event = typeof(TableAddedEvent))]
        public virtual void OnTableAdded(TableAddedEvent appEvent)
        {
            new Action(() =>
            {
                if (IsManagedTable(appEvent.Table))
                {
                    Models.Reset(LoadModels());
                }
            }).RunOnUIThread();
        }

        [EventListener(Event = typeof(TableImportedEvent))]
        public virtual void OnTableImported(TableImportedEvent appEvent)
        {
            new Action(() =>
            {
                if (IsManagedTable(appEvent.Table))
                {
                    Models.Reset(LoadModels());
                }
            }).RunOnUIThread();
        }

        [EventListener(Event = typeof(TableDroppedEvent))]
        public virtual void OnTableDropped(TableDroppedEvent appEvent)
        {
            new Action(() =>
            {
                if (IsManagedTable(appEvent.Table))
                {
                    Models.Clear();
                    InitNewModelForEditing();
                }
            }).RunOnUIThread();
        }

        /// <summary>
        /// A row added from the editor keeps its model (the edited one); other rows get new models.
        /// </summary>
        [EventListener(Event = typeof(RowsAddedEvent))]
        public virtual void OnRowsAdded(RowsAddedEvent appEvent)
        {
            new Action(() =>
            {
                var newModels = appEvent.AddedRows
                    .Where(row => IsManagedTable(row.Table) && FindModel(row) == null)
                    .Select(row => EditedModel != null && ReferenceEquals(EditedModel.Row, row) ? EditedModel : InstantiateModel(row))
                    .ToList();

                if (newModels.IsNotEmpty())
                {
                    Models.AddRange(newModels);
                    OnEditModeChanged();
                }
            }).RunOnUIThread();
        }

        [EventListener(Event = typeof(RowsDeletedEvent))]
        public virtual void OnRowsDeleted(RowsDeletedEvent appEvent)
        {
            new Action(() =>
            {
                var deletedModels = appEvent.DeletedRows
                    .Where(row => IsManagedTable(row.Table))
                    .Select(FindModel)
                    .Where(model => model != null)
                    .ToList();

                if (deletedModels.IsNotEmpty())
                {
                    var selectedIndex = GetSelectedModelIndex();
                    SelectedModels.RemoveRange(deletedModels);
                    Models.RemoveRange(deletedModels);
                    if (SelectedModel != null && deletedModels.Contains(SelectedModel))
                    {
                        RestoreSelectionWhenSelectedModelDeleted(selectedIndex, Models);
                    }
                }
            }).RunOnUIThread();
        }

        [EventListener(Event = typeof(PrimaryKeyModifiedEvent))]
        public virtual void OnPrimaryKeyModified(PrimaryKeyModifiedEvent appEvent)
        {
            if (IsManagedTable(appEvent.DeletedRow.Table))
            {
                FindModel(appEvent.DeletedRow)?.Replace(appEvent.AddedRow);
            }
        }

        [EventListener(Event = typeof(RowModifiedEvent))]
        public virtual void OnRowModified(RowModifiedEvent appEvent)
        {
            if (IsManagedTable(appEvent.DataObject.Table))
            {
                FindModel(appEvent.DataObject.Row)?.Refresh();
            }
        }

        #endregion

        #region Editing

        protected abstract string GetManagedTableName();

        protected abstract string GetLoadingDisplayValue();

        /// <summary>
        /// Adds the edited (new) model's row to the database.
        /// </summary>
        protected abstract void InsertNew();

        protected virtual TModel InstantiateModel(MsiDataRow row)
        {
            return (TModel)Activator.CreateInstance(typeof(TModel), row);
        }

        /// <summary>
        /// A blank model over a new row of the managed table (the table is made from its predefined
        /// schema when the database lacks it; it is added to the database on insert). Null while no
        /// database is open.
        /// </summary>
        protected virtual TModel InitNewModel()
        {
            if (!MsiDatabaseManager.IsDatabaseOpened())
            {
                return null;
            }

            var table = MsiDatabaseManager.GetDatabase().FindTable(GetManagedTableName())
                        ?? MsiDatabaseManager.GetDatabase().CreatePredefinedTable(GetManagedTableName());

            return InstantiateModel(table.CreateRow());
        }

        /// <summary>
        /// Puts a blank new model in the editor.
        /// </summary>
        protected virtual void InitNewModelForEditing()
        {
            Edit(InitNewModel());
        }

        protected void Edit(TModel model)
        {
            EditedModel = model;
            _selectedModel = model;
            OnPropertyChanged(nameof(SelectedModel));
            OnEditModeChanged();
        }

        protected virtual void StartAddNew()
        {
            InitNewModelForEditing();
            OpenFlyout();
        }

        protected virtual void EditSelected()
        {
            Edit(SelectedModel);
            OpenFlyout();
        }

        protected virtual void OpenFlyout()
        {
            IsFlyoutOpened = true;
        }

        protected virtual void BeforeCloseFlyout()
        {
        }

        protected virtual bool CanInsertNew()
        {
            return true;
        }

        /// <summary>
        /// Validates the edited model and inserts it; a refusal from the insert (AppRuntimeException)
        /// is shown to the user.
        /// </summary>
        protected virtual async void ValidateAndInsertNew()
        {
            if (EditedModel == null)
            {
                return;
            }

            EditedModel.Validate();
            if (EditedModel.HasErrors)
            {
                return;
            }

            try
            {
                InsertNew();
            }
            catch (AppRuntimeException e)
            {
                await WindowManager.ShowMessageAsync(e.Message);
                return;
            }

            SelectModelAfterInsert();
        }

        /// <summary>
        /// Selects the model of the row just inserted, which is then edited in place.
        /// </summary>
        private void SelectModelAfterInsert()
        {
            var insertedModel = Models.FirstOrDefault(model => ReferenceEquals(model, EditedModel))
                                ?? Models.FirstOrDefault(model => GetPrimaryKeyFromModel(model).Equals(GetPrimaryKeyFromModel(EditedModel)));
            if (insertedModel != null)
            {
                SelectedModel = insertedModel;
            }
        }

        /// <summary>
        /// Deletes the rows of the selected models (with their dependent rows, through the cascade
        /// delete); the models leave the list on the rows-deleted event.
        /// </summary>
        protected virtual async Task RemoveSelectedAsync()
        {
            var models = SelectedModels.IsNotEmpty() ? SelectedModels.ToList() : SelectedModel.ToSingletonList();
            var rows = models.Where(model => model?.Row != null && model.Row.AddedToTable).Select(model => model.Row).ToList();

            await DependencyManager.Find<CascadeActionViewModel>().CascadeDeleteRows(rows);
        }

        protected virtual int GetSelectedModelIndex()
        {
            return Models.IndexOf(SelectedModel);
        }

        /// <summary>
        /// Selects the entry now at the deleted one's place (the last one past the end); with none
        /// left, a blank new model.
        /// </summary>
        private void RestoreSelectionWhenSelectedModelDeleted(int beforeSelectedIndex, ICollection<TModel> models)
        {
            if (models.Count == 0 || beforeSelectedIndex < 0)
            {
                InitNewModelForEditing();
            }
            else
            {
                SelectedModel = models.ElementAt(Math.Min(beforeSelectedIndex, models.Count - 1));
            }
        }

        protected virtual MsiDataRowPrimaryKey GetPrimaryKeyFromModel(TModel model)
        {
            return model.Row.PrimaryKey;
        }

        /// <summary>
        /// Opens the table editor on the selected model's row.
        /// </summary>
        protected virtual void ShowTableRow()
        {
            if (SelectedModel?.Row?.Table != null && SelectedModel.Row.AddedToTable)
            {
                IsFlyoutOpened = false;

                DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
                DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(SelectedModel.Row.Table.TableName);
                DependencyManager.Find<TableEditorViewModel>().SetSelectedRow(GetPrimaryKeyFromModel(SelectedModel));
            }
        }

        #endregion

        protected void OnPropertyChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        private IEnumerable<TModel> LoadModels()
        {
            var table = MsiDatabaseManager.GetDatabase()?.FindTable(GetManagedTableName());
            return table?.Rows.Select(InstantiateModel).ToList() ?? new List<TModel>();
        }

        private bool IsManagedTable(MsiDataTable table)
        {
            return table != null && GetManagedTableName().Equals(table.TableName);
        }

        private TModel FindModel(MsiDataRow row)
        {
            return Models.FirstOrDefault(model => model.Row != null &&
                                                  (ReferenceEquals(model.Row, row) || model.Row.PrimaryKey.Equals(row.PrimaryKey)));
        }

        private void OnEditModeChanged()
        {
            OnPropertyChanged(nameof(IsEditMode));
            OnPropertyChanged(nameof(IsEditModeInversed));
            (EditSelectedCommand as IRaiseCanExecuteChanged)?.RaiseCanExecuteChanged();
            (RemoveSelectedCommand as IRaiseCanExecuteChanged)?.RaiseCanExecuteChanged();
            (ShowTableRowCommand as IRaiseCanExecuteChanged)?.RaiseCanExecuteChanged();
        }
    }

    public static class GenericSmartUIEditorModelExtensions
    {
        /// <summary>
        /// Refreshes every model (their values are read again from the rows).
        /// </summary>
        public static void Refresh<TModel>(this IEnumerable<TModel> models)
            where TModel : GenericSmartUIEditorModel
        {
            foreach (var model in models.ToList())
            {
                model.Refresh();
            }
        }
    }
}
