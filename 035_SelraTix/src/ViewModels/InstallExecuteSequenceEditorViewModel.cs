/*
 * Drives the editor for the InstallExecuteSequence table, where rows appear as models kept sorted
 * by Sequence. Rows can be reordered by drag and drop, and added or edited with handling for
 * clashing sequence numbers. OnPropertyChanged is attached to each model, so an edited Sequence
 * runs SetSequence, which may ask whether to shift other rows. Most database and table event
 * handlers detach that handler, let the base class rebuild Models, re-sort, and reattach it, so
 * reloading rows raises no sequence prompts. Drops and inserts use MsiDatabaseUtils to shift rows
 * that would share a sequence.
 */
using GongSolutions.Wpf.DragDrop;
using MahApps.Metro.Controls.Dialogs;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Database.Events;
using SelraTix.Events;
using SelraTix.Models;
using SelraTix.Presentation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace SelraTix.ViewModels
{
    public class InstallExecuteSequenceEditorViewModel : GenericSmartUIEditorViewModel<InstallExecuteSequenceEditorModel>, IDropTarget
    {
        public ICommand ShowInstallExecuteSequenceTableCommand { get; private set; }

        public InstallExecuteSequenceEditorViewModel()
        {
            ShowInstallExecuteSequenceTableCommand = new CommandDelegate(ShowInstallExecuteSequenceTable);
        }

        /// <summary>
        /// Only a single selected row can be dragged. With a payload and a target row, the drag
        /// shows an insert marker and allows a move.
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            if (SelectedModels.Count > 1)
            {
                dropInfo.Effects = DragDropEffects.None;
                return;
            }

            if (dropInfo.Data is not null && dropInfo.TargetItem is not null)
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                dropInfo.Effects = DragDropEffects.Move;
            }
            else
            {
                dropInfo.Effects = DragDropEffects.None;
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            InstallExecuteSequenceEditorModel sourceModel = dropInfo.Data as InstallExecuteSequenceEditorModel;
            if (sourceModel == null)
            {
                return;
            }
            if (dropInfo.TargetItem is not InstallExecuteSequenceEditorModel)
            {
                return;
            }

            // InsertIndex is the gap before which the item would go, so the row just above the gap
            // becomes the target, and a drop past the end is clamped to the last row. With
            // sequences 100, 200, 300, dropping into gap 2 gives target 1 and a new sequence of
            // 201.
            int currentIndex = Models.IndexOf(sourceModel);
            int targetIndex = dropInfo.InsertIndex;
            if (targetIndex != 0)
            {
                targetIndex--;
            }
            if (targetIndex >= Models.Count)
            {
                targetIndex--;
            }
            // An empty list yields -1, and dropping a row back onto its own place changes nothing,
            // so both cases return early.
            if ((targetIndex < 0) || (currentIndex == targetIndex))
            {
                return;
            }

            int newSequence;
            // Dropping above the first row puts the item one below the first sequence, so 100
            // gives 99.
            if (dropInfo.InsertIndex == 0)
            {
                newSequence = Models.First().Sequence.GetValueOrDefault() - 1;
            }
            else if (targetIndex == Models.Count)
            {
                newSequence = Models.Last().Sequence.GetValueOrDefault() + 1;
            }
            else
            {
                newSequence = Models.ElementAt(targetIndex).Sequence.GetValueOrDefault() + 1;
            }
            // Detached so the Sequence assignment in UpdateSequenceAfterDragAndDrop does not reach
            // OnPropertyChanged and open the confirmation dialog.
            sourceModel.PropertyChanged -= OnPropertyChanged;
            UpdateSequenceAfterDragAndDrop(sourceModel, newSequence);
            SelectedModel = sourceModel;
        }

        protected override void OpenFlyout()
        {
            base.OpenFlyout();
        }

        protected override void StartAddNew()
        {
            // A new row defaults to the custom action type, and ClearErrors hides validation
            // messages raised before the user has entered anything.
            base.StartAddNew();

            EditedModel.ActionType = InstallExecuteSequenceEditorModel.CustomActionsType;
            EditedModel.ClearErrors();
        }

        protected override void InsertNew()
        {
            // Nothing is saved while validation errors remain. If the database has no
            // InstallExecuteSequence table yet, the table that owns the edited row is added first.
            EditedModel.Validate();
            if (!EditedModel.HasErrors)
            {
                MsiDataTable table = MsiDatabaseManager.GetDatabase().FindTable(GetManagedTableName());
                if (table is null)
                {
                    MsiDatabaseManager.GetDatabase().AddTable(EditedModel.Row.Table);
                    table = EditedModel.Row.Table;
                }

                InsertNewWithUpdatingSequence(table);
            }
        }

        private void SortBySequence()
        {
            var modelsCopy = Models.ToList();
            // StrCmpLogicalW compares digit runs as numbers, so sequence 90 sorts before 1000
            // rather than after it as plain text order would put it.
            modelsCopy.Sort((a, b) => NativeMethods.StrCmpLogicalW(a.Sequence.SafeToString(), b.Sequence.SafeToString()));
            Models.Reset(modelsCopy);
        }

        public override void OnDatabaseOpened(DatabaseOpenedEvent appEvent)
        {
            base.OnDatabaseOpened(appEvent);

            Models.ForEach(x => x.PropertyChanged += OnPropertyChanged);
            SortBySequence();
        }

        public override void OnDatabaseClosed()
        {
            base.OnDatabaseClosed();

            Models.ForEach(x => x.PropertyChanged -= OnPropertyChanged);
        }

        public override void OnDatabaseChanged()
        {
            // The handler stays detached while the base class reloads rows, so the reload raises
            // no sequence prompts, and it is attached to the current models only after sorting.
            Models.ForEach(x => x.PropertyChanged -= OnPropertyChanged);
            base.OnDatabaseChanged();
            SortBySequence();
            Models.ForEach(x => x.PropertyChanged += OnPropertyChanged);
        }

        public override void OnBulkCellUpdateEvent(BulkCellUpdateEvent @event)
        {
            Models.ForEach(x => x.PropertyChanged -= OnPropertyChanged);
            base.OnBulkCellUpdateEvent(@event);
            Models.ForEach(x => x.PropertyChanged += OnPropertyChanged);
        }

        public override void OnTableAdded(TableAddedEvent appEvent)
        {
            Models.ForEach(x => x.PropertyChanged -= OnPropertyChanged);
            base.OnTableAdded(appEvent);
            SortBySequence();
            Models.ForEach(x => x.PropertyChanged += OnPropertyChanged);
        }

        public override void OnTableImported(TableImportedEvent appEvent)
        {
            Models.ForEach(x => x.PropertyChanged -= OnPropertyChanged);
            base.OnTableImported(appEvent);
            SortBySequence();
            Models.ForEach(x => x.PropertyChanged += OnPropertyChanged);
        }

        public override void OnTableDropped(TableDroppedEvent appEvent)
        {
            Models.ForEach(x => x.PropertyChanged -= OnPropertyChanged);
            base.OnTableDropped(appEvent);
        }

        public override void OnRowsAdded(RowsAddedEvent appEvent)
        {
            Models.ForEach(x => x.PropertyChanged -= OnPropertyChanged);
            base.OnRowsAdded(appEvent);
            SortBySequence();
            Models.ForEach(x => x.PropertyChanged += OnPropertyChanged);
        }

        public override void OnRowsDeleted(RowsDeletedEvent appEvent)
        {
            Models.ForEach(x => x.PropertyChanged -= OnPropertyChanged);
            base.OnRowsDeleted(appEvent);
            SortBySequence();
            Models.ForEach(x => x.PropertyChanged += OnPropertyChanged);
        }

        public override void OnPrimaryKeyModified(PrimaryKeyModifiedEvent appEvent)
        {
            Models.ForEach(x => x.PropertyChanged -= OnPropertyChanged);
            base.OnPrimaryKeyModified(appEvent);
            SortBySequence();
            Models.ForEach(x => x.PropertyChanged += OnPropertyChanged);
        }

        public override void OnRowModified(RowModifiedEvent appEvent)
        {
            // Here the handlers stay attached and only the order is refreshed.
            base.OnRowModified(appEvent);
            SortBySequence();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only Sequence changes made in edit mode that carry both the old and the new value
            // are handled.
            if (nameof(InstallExecuteSequenceEditorModel.Sequence).Equals(args.PropertyName) && IsEditMode
                && args is PropertyChangedExtensionEventArgs<int?>)
            {
                SetSequence(args as PropertyChangedExtensionEventArgs<int?>);
            }
        }

        private async void SetSequence(PropertyChangedExtensionEventArgs<int?> args)
        {
            // Detached so that reverting or shifting sequences below does not re-enter this
            // method.
            EditedModel.PropertyChanged -= OnPropertyChanged;

            int? sequence = args.NewValue;
            int? oldSequence = args.PreviousValue;
            // A clash exists when other rows match the new sequence. Yes lets UpdateSequences
            // shift them, No restores the previous value, and any other dialog result keeps the
            // new value with no shift.
            if (MsiDatabaseUtils.GetRowsForSequenceUpdate(EditedModel.Row.Table, sequence.ToInt(), EditedModel.Row).IsNotEmpty())
            {
                MessageDialogResult result = await WindowManager.ShowMessageAsync(string.Empty, "Updating sequence for selected row results in rows with matching sequences. Do you want to automatically increment sequence for other rows?",
                    MessageDialogStyle.AffirmativeAndNegative, CreateMetroDialogSettings());
                if (result == MessageDialogResult.Affirmative)
                {
                    MsiDatabaseUtils.UpdateSequences(EditedModel.Row.Table, sequence.ToInt(), EditedModel.Row);
                }
                else if (result == MessageDialogResult.Negative)
                {
                    EditedModel.Sequence = oldSequence;
                }
            }

            EditedModel.PropertyChanged += OnPropertyChanged;
        }

        private void UpdateSequenceAfterDragAndDrop(InstallExecuteSequenceEditorModel model, int newSequence)
        {
            // EditedModel is detached so that Sequence changes it raises during this update do not
            // reach OnPropertyChanged.
            EditedModel.PropertyChanged -= OnPropertyChanged;

            model.Sequence = newSequence;
            // Other rows are shifted only when some of them clash with the new sequence.
            if (MsiDatabaseUtils.GetRowsForSequenceUpdate(model.Row.Table, newSequence, model.Row).IsNotEmpty())
            {
                MsiDatabaseUtils.UpdateSequences(model.Row.Table, newSequence, model.Row);
            }

            EditedModel.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// A row with no sequence, or one that clashes with no other row, is added directly. On a
        /// clash the dialog also has an auxiliary button: Yes adds the row and shifts the others,
        /// No adds it unchanged, and any other result adds no row.
        /// </summary>
        private async void InsertNewWithUpdatingSequence(MsiDataTable table)
        {
            int? sequence = EditedModel.Sequence;
            if (sequence.HasValue)
            {
                if (MsiDatabaseUtils.GetRowsForSequenceUpdate(table, sequence.ToInt(), EditedModel.Row).IsNotEmpty())
                {
                    MessageDialogResult result = await WindowManager.ShowMessageAsync(string.Empty,
                        "Adding new row results in rows with matching sequences. Do you want to automatically increment sequence for other rows?",
                        MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary, CreateMetroDialogSettings());
                    if (result == MessageDialogResult.Affirmative)
                    {
                        table.AddRow(EditedModel.Row);
                        MsiDatabaseUtils.UpdateSequences(table, sequence.ToInt(), EditedModel.Row);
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

        /// <summary>
        /// Labels the affirmative and negative buttons Yes and No, and the results above are
        /// matched against these two buttons.
        /// </summary>
        private MetroDialogSettings CreateMetroDialogSettings()
        {
            return new MetroDialogSettings()
            {
                AffirmativeButtonText = "Yes",
                NegativeButtonText = "No"
            };
        }

        protected override string GetManagedTableName()
        {
            return "InstallExecuteSequence";
        }

        private void ShowInstallExecuteSequenceTable()
        {
            // Does nothing when the table is absent. Otherwise it switches the main window to the
            // table editor and selects this table there.
            MsiDataTable table = MsiDatabaseManager.GetDatabase().FindTable("InstallExecuteSequence");
            if (table is not null)
            {
                DependencyManager.Find<MainApplicationViewModel>().ShowEditorCommand.Execute(null);
                DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(table.TableName);
            }
        }

        protected override string GetLoadingDisplayValue()
        {
            return "Loading Install Execute Sequence Editor";
        }

        /// <summary>
        /// Each read builds a new ListCollectionView over Models, so views from separate reads do
        /// not share sorting or current-item state.
        /// </summary>
        public ListCollectionView ModelsCollectionView => new ListCollectionView(Models);
    }
}
