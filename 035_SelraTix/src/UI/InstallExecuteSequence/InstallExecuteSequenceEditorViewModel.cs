/*
 * Edits the rows of the InstallExecuteSequence table as a list ordered by Sequence and lets the
 * user move a row by drag and drop. Most database events rerun the base handling on the UI thread,
 * refresh each model's action type when the CustomAction table is involved, then re-sort. A
 * PropertyChanged handler offers to renumber clashing rows when Sequence is edited in edit mode,
 * so handlers detach it around rebuilding and sorting. New rows pass through the same clash check
 * before being added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop;
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Database.Events;
using SelraTix.Events;
using SelraTix.Presentation;
using SelraTix.UI.CustomActions;
using SelraTix.ViewModels;

namespace SelraTix.UI.InstallExecuteSequence
{
    public class InstallExecuteSequenceEditorViewModel : GenericSmartUIEditorViewModel<InstallExecuteSequenceEditorModel>, IDropTarget
    {
        public InstallExecuteSequenceEditorViewModel()
        {
            this.OpenCustomActionEditorCommand = new CommandDelegate(this.OpenCustomActionEditor);
        }

        /// <summary>
        /// Each read builds a new view over Models, so nothing set on one view carries over to the
        /// next read.
        /// </summary>
        public ListCollectionView ModelsCollectionView => new ListCollectionView(Models);

        public ICommand OpenCustomActionEditorCommand { get; }

        public void DragEnter(IDropInfo dropInfo)
        {
        }
        public void DragLeave(IDropInfo dropInfo)
        {
        }
        /// <summary>
        /// Only a single dragged row can be moved, and only onto an existing item, where an insert
        /// marker is shown.
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            if (SelectedModels.Count > 1)
            {
                dropInfo.Effects = DragDropEffects.None;
            }
            else if (dropInfo.Data != null && dropInfo.TargetItem != null)
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                dropInfo.Effects = DragDropEffects.Move;
            }
            else
            {
                dropInfo.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// A move only assigns the dragged row a new Sequence next to the drop point; the new order
        /// appears once the list is re-sorted from the data.
        /// </summary>
        public void Drop(IDropInfo dropInfo)
        {
            InstallExecuteSequenceEditorModel dragged = dropInfo.Data as InstallExecuteSequenceEditorModel;
            if (dragged != null && dropInfo.TargetItem is InstallExecuteSequenceEditorModel)
            {
                var oldIndex = Models.IndexOf(dragged);
                var insertIndex = dropInfo.InsertIndex;
                // InsertIndex points at the gap before an item, so stepping back one gives the
                // item just above the drop point; a drop at the very top keeps 0.
                if (insertIndex != 0)
                {
                    --insertIndex;
                }
                // Example: with 5 rows and a drop below the last one, InsertIndex 5 becomes 4, the
                // last row, and the new sequence is that row's sequence plus 1.
                if (insertIndex >= Models.Count)
                {
                    --insertIndex;
                }

                // A drop that lands on the row's own position changes nothing.
                if (insertIndex >= 0 && oldIndex != insertIndex)
                {
                    int sequence;
                    // Checks the original InsertIndex so that a drop above the first row gets a
                    // sequence one below the first row's, such as 99 before 100.
                    if (dropInfo.InsertIndex == 0)
                    {
                        sequence = Models.First().SequenceAsInt - 1;
                    }
                    else if (insertIndex == Models.Count)
                    {
                        sequence = Models.Last().SequenceAsInt + 1;
                    }
                    else
                    {
                        sequence = Models.ElementAt(insertIndex).SequenceAsInt + 1;
                    }

                    // Detaches the handler so the sequence change made next is not taken as a user
                    // edit that would open the renumbering prompt.
                    dragged.PropertyChanged -= OnPropertyChanged;
                    UpdateSequenceAfterDragAndDrop(dragged, sequence);
                    SelectedModel = dragged;
                }
            }
        }

        public void DropHint(IDropHintInfo dropHintInfo)
        {
        }

        /// <summary>
        /// The base load runs first so the handler is attached to the freshly loaded models before
        /// they are sorted.
        /// </summary>
        public override void OnDatabaseOpened(DatabaseOpenedEvent appEvent)
        {
            new Action(() =>
            {
                base.OnDatabaseOpened(appEvent);

                Models.ForEach(x => x.PropertyChanged += OnPropertyChanged);
                SortBySequence();
            }).RunOnUIThread();
        }

        public override void OnDatabaseClosed()
        {
            base.OnDatabaseClosed();

            Models.ForEach(x => x.PropertyChanged -= OnPropertyChanged);
        }

        public override void OnDatabaseChanged()
        {
            new Action(() =>
            {
                // Detaches before the base reload and reattaches only after sorting, so changes
                // made during the rebuild never reach SetSequence.
                Models.ForEach(x => x.PropertyChanged -= OnPropertyChanged);

                base.OnDatabaseChanged();
                SortBySequence();

                Models.ForEach(x => x.PropertyChanged += OnPropertyChanged);
            }).RunOnUIThread();
        }

        public override void OnDirectoriesAndFilesModifiedEvent()
        {
            new Action(() =>
            {
                Models.ForEach(x => x.PropertyChanged -= OnPropertyChanged);

                base.OnDirectoriesAndFilesModifiedEvent();
                SortBySequence();

                Models.ForEach(x => x.PropertyChanged += OnPropertyChanged);
            }).RunOnUIThread();
        }

        public override void OnBulkCellUpdateEvent(BulkCellUpdateEvent @event)
        {
            new Action(() =>
            {
                Models.ForEach(x => x.PropertyChanged -= OnPropertyChanged);

                base.OnBulkCellUpdateEvent(@event);

                // The action type shown for a row depends on CustomAction data, so any edit to
                // that table refreshes every model.
                var updatedTables = @event.ModifiedCells.Select(x => x.TableName);
                if (updatedTables.Contains("CustomAction"))
                {
                    Models.ForEach(x => x.RefreshActionType());
                }

                SortBySequence();

                Models.ForEach(x => x.PropertyChanged += OnPropertyChanged);
            }).RunOnUIThread();
        }

        public override void OnTableAdded(TableAddedEvent appEvent)
        {
            new Action(() =>
            {
                Models.ForEach(x => x.PropertyChanged -= OnPropertyChanged);

                base.OnTableAdded(appEvent);

                if (appEvent.Table.TableName.Equals("CustomAction"))
                {
                    Models.ForEach(x => x.RefreshActionType());
                }

                SortBySequence();

                Models.ForEach(x => x.PropertyChanged += OnPropertyChanged);
            }).RunOnUIThread();
        }

        public override void OnTableImported(TableImportedEvent appEvent)
        {
            new Action(() =>
            {
                Models.ForEach(x => x.PropertyChanged -= OnPropertyChanged);

                base.OnTableImported(appEvent);

                if (appEvent.Table.TableName.Equals("CustomAction"))
                {
                    Models.ForEach(x => x.RefreshActionType());
                }

                SortBySequence();

                Models.ForEach(x => x.PropertyChanged += OnPropertyChanged);
            }).RunOnUIThread();
        }

        /// <summary>
        /// Runs directly rather than on the UI thread, and refreshes action types before the base
        /// handling of the drop.
        /// </summary>
        public override void OnTableDropped(TableDroppedEvent appEvent)
        {
            Models.ForEach(x => x.PropertyChanged -= OnPropertyChanged);

            if (appEvent.Table.TableName.Equals("CustomAction"))
            {
                Models.ForEach(x => x.RefreshActionType());
            }

            base.OnTableDropped(appEvent);
        }

        public override void OnRowsAdded(RowsAddedEvent appEvent)
        {
            new Action(() =>
            {
                Models.ForEach(x => x.PropertyChanged -= OnPropertyChanged);

                base.OnRowsAdded(appEvent);

                var tableNames = appEvent.AddedRows.Select(x => x.Table.TableName).Distinct();
                if (tableNames.Contains("CustomAction"))
                {
                    Models.ForEach(x => x.RefreshActionType());
                }

                // The row being edited may belong to the added rows, so it reloads its values from
                // the data.
                EditedModel?.Refresh();
                SortBySequence();

                Models.ForEach(x => x.PropertyChanged += OnPropertyChanged);
            }).RunOnUIThread();
        }

        /// <summary>
        /// Deleted rows are matched to models by primary key and removed from the list in place;
        /// removing items keeps the existing order, so no re-sort follows.
        /// </summary>
        public override void OnRowsDeleted(RowsDeletedEvent appEvent)
        {
            new Action(() =>
            {
                List<InstallExecuteSequenceEditorModel> modelsToRemove = new List<InstallExecuteSequenceEditorModel>();

                var tableNames = appEvent.DeletedRows.Select(x => x.Table.TableName).Distinct();
                // Only rows of the managed table can map to models; deletions in other tables
                // remove nothing.
                if (tableNames.Contains(GetManagedTableName()))
                {
                    modelsToRemove = appEvent.DeletedRows
                        .Where(x => x.Table.TableName.Equals(GetManagedTableName()))
                        .Join(Models, row => row.PrimaryKey, model => model.Row.PrimaryKey, (row, model) => model).ToList();
                }

                var areCustomActionRowsDeleted = tableNames.Contains("CustomAction");
                if (modelsToRemove.IsNotEmpty() || areCustomActionRowsDeleted)
                {
                    // The finally block reattaches the handler even if removing models or
                    // refreshing action types throws.
                    try
                    {
                        Models.ForEach(x => x.PropertyChanged -= OnPropertyChanged);

                        if (modelsToRemove.IsNotEmpty())
                        {
                            Models.RemoveRange(modelsToRemove);
                        }

                        if (areCustomActionRowsDeleted)
                        {
                            Models.ForEach(x => x.RefreshActionType());
                        }
                    }
                    finally
                    {
                        Models.ForEach(x => x.PropertyChanged += OnPropertyChanged);
                    }
                }
            }).RunOnUIThread();
        }

        public override void OnPrimaryKeyModified(PrimaryKeyModifiedEvent appEvent)
        {
            new Action(() =>
            {
                Models.ForEach(x => x.PropertyChanged -= OnPropertyChanged);

                base.OnPrimaryKeyModified(appEvent);

                // A primary key change arrives as the old, deleted row, whose table decides
                // whether action types need refreshing.
                if (appEvent.DeletedRow.Table.TableName.Equals("CustomAction"))
                {
                    Models.ForEach(x => x.RefreshActionType());
                }

                EditedModel?.Refresh();
                SortBySequence();

                Models.ForEach(x => x.PropertyChanged += OnPropertyChanged);
            }).RunOnUIThread();
        }

        public override void OnRowModified(RowModifiedEvent appEvent)
        {
            new Action(() =>
            {
                base.OnRowModified(appEvent);

                if (appEvent.DataObject.Row.Table.TableName.Equals("CustomAction"))
                {
                    Models.ForEach(x => x.RefreshActionType());
                }

                EditedModel?.Refresh();
                SortBySequence();
            }).RunOnUIThread();
        }

        protected override string GetManagedTableName()
        {
            return "InstallExecuteSequence";
        }

        protected override string GetLoadingDisplayValue()
        {
            return "Loading Install Execute Sequence Editor";
        }

        protected override void OpenFlyout()
        {
            base.OpenFlyout();
        }

        /// <summary>
        /// Clears errors left by an earlier attempt so the new form opens without validation
        /// messages.
        /// </summary>
        protected override void StartAddNew()
        {
            base.StartAddNew();

            EditedModel.ClearErrors();
        }

        /// <summary>
        /// Nothing is written when validation fails; the user keeps editing with the errors shown.
        /// </summary>
        protected override async void ValidateAndInsertNew()
        {
            EditedModel.Validate();
            if (!EditedModel.HasErrors)
            {
                EditedModel.CommitChanges();

                // Captured before the await so the new row can be selected afterwards by action
                // name, even if the list is rebuilt meanwhile.
                var actionName = EditedModel.ActionName;

                var table = MsiDatabaseManager.GetDatabase().FindTable(GetManagedTableName());
                // When the database has no InstallExecuteSequence table yet, the edited row's own
                // table is added, so the first new row creates it.
                if (table == null)
                {
                    MsiDatabaseManager.GetDatabase().AddTable(EditedModel.Row.Table);
                    table = EditedModel.Row.Table;
                }

                await InsertNewWithUpdatingSequence(table);

                SelectedModel = Models.FirstOrDefault(
                    model => string.Equals(actionName, model.ActionName));
            }
        }

        /// <summary>
        /// Left empty because insertion happens in ValidateAndInsertNew, after validation and the
        /// sequence check.
        /// </summary>
        protected override void InsertNew()
        {
        }

        /// <summary>
        /// StrCmpLogicalW compares digit runs by value, so "9" sorts before "10", where an ordinal
        /// string comparison would put "10" first.
        /// </summary>
        private void SortBySequence()
        {
            var sortableModels = Models.ToList();
            sortableModels.Sort((a, b) => Shared.NativeMethods.StrCmpLogicalW(a.Sequence.SafeToString(), b.Sequence.SafeToString()));
            this.Models.Reset(sortableModels);
        }

        /// <summary>
        /// Reacts only to Sequence edits made while the edit form is active; other property changes
        /// are ignored.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if ("Sequence".Equals(args.PropertyName) && IsEditMode)
            {
                SetSequence();
            }
        }

        /// <summary>
        /// The handler stays detached while the dialog is awaited, so further Sequence changes
        /// during the prompt cannot open a second dialog.
        /// </summary>
        private async void SetSequence()
        {
            EditedModel.PropertyChanged -= OnPropertyChanged;
            string sequence = EditedModel.Sequence;
            // A non-empty result means other rows clash with the new sequence; with no clash the
            // value simply stays as typed.
            if (MsiDatabaseUtils.GetRowsForSequenceUpdate(
                EditedModel.Row.Table, sequence.ToInt(), EditedModel.Row).IsNotEmpty())
            {
                var result = await WindowManager.ShowMessageAsync(
                    string.Empty,
                    "Updating sequence for selected row results in rows with matching sequences. Do you want to automatically increment sequence for other rows?",
                    MessageDialogStyle.AffirmativeAndNegative, CreateMetroDialogSettings());

                // Answering No keeps the clashing sequences as they are.
                if (result == MessageDialogResult.Affirmative)
                {
                    MsiDatabaseUtils.UpdateSequences(
                        EditedModel.Row.Table,
                        sequence.ToInt(),
                        EditedModel.Row);
                }
            }

            EditedModel.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Unlike SetSequence, a drag and drop renumbers clashing rows without asking.
        /// </summary>
        private void UpdateSequenceAfterDragAndDrop(InstallExecuteSequenceEditorModel model, int newSequence)
        {
            EditedModel.PropertyChanged -= OnPropertyChanged;

            model.Sequence = newSequence.ToString();
            if (MsiDatabaseUtils.GetRowsForSequenceUpdate(model.Row.Table, newSequence, model.Row).IsNotEmpty())
            {
                MsiDatabaseUtils.UpdateSequences(model.Row.Table, newSequence, model.Row);
            }

            EditedModel.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// A row without a sequence, or whose sequence clashes with no other row, is added without
        /// a prompt.
        /// </summary>
        private async System.Threading.Tasks.Task InsertNewWithUpdatingSequence(MsiDataTable table)
        {
            string sequence = EditedModel.Sequence;
            if (sequence != null)
            {
                if (MsiDatabaseUtils.GetRowsForSequenceUpdate(table, sequence.ToInt(), EditedModel.Row).IsNotEmpty())
                {
                    var result = await WindowManager.ShowMessageAsync(
                        string.Empty,
                        "Adding new row results in rows with matching sequences. Do you want to automatically increment sequence for other rows?",
                        MessageDialogStyle.AffirmativeAndNegative, CreateMetroDialogSettings());

                    // On Yes the new row is added first and the other rows are renumbered around
                    // it; on No it is added and the clash is kept.
                    if (result == MessageDialogResult.Affirmative)
                    {
                        table.AddRow(EditedModel.Row);
                        MsiDatabaseUtils.UpdateSequences(
                            table,
                            sequence.ToInt(),
                            EditedModel.Row);
                    }
                    else if (result == MessageDialogResult.Negative)
                    {
                        table.AddRow(EditedModel.Row);
                    }
                }
                else
                {
                    table.AddRow(EditedModel.Row);
                }
            }
            else
            {
                table.AddRow(EditedModel.Row);
            }
        }

        private MetroDialogSettings CreateMetroDialogSettings()
        {
            return new MetroDialogSettings
            {
                AffirmativeButtonText = "Yes",
                NegativeButtonText = "No",
            };
        }

        private void OpenCustomActionEditor()
        {
            var editor = DependencyManager.Find<CustomActionsEditorViewModel>();

            // A row not yet added to its table has no custom action to look up, so the editor
            // keeps its current selection.
            if (SelectedModel != null && SelectedModel.Row.AddedToTable)
            {
                // Picks the custom action whose Action equals this row's ActionName; when none
                // matches, the editor's selection is cleared to null.
                var model = editor.Models
                    .Where(m => string.Equals(m.Action, this.SelectedModel.ActionName))
                    .FirstOrDefault();

                editor.SelectedModel = model;
            }

            // In the single editor layout the custom action view is selected; otherwise its flyout
            // opens and this editor's flyout closes, so only one shows.
            if (editor.IsSingleEditorView)
            {
                editor.IsViewSelected = true;
            }
            else
            {
                editor.IsFlyoutOpened = true;
                this.IsFlyoutOpened = false;
            }
        }
    }
}
