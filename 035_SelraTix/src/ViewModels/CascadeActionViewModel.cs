/*
 * Deletes rows or updates a cell value in MSI tables, carrying the change to rows that reference
 * them. For deletion, owned references are built for the given rows; if none apply, the rows are
 * deleted as given. Otherwise a CascadeDeleteViewModel gathers the dependent rows, and the
 * selected rows are deleted per table behind a progress dialog. For updates, references to the
 * changed column are collected into a CascadeUpdateViewModel, then the value is set and each
 * selected reference is rewritten. Interactive mode decides whether a dialog is shown and whether
 * a cancel aborts.
 */
using SelraTix.Commons.Events;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.Database.Events;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.TableReferences;
using SelraTix.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace SelraTix.ViewModels
{
    public class CascadeActionViewModel
    {
        /// <summary>
        /// Progress texts are formatted with the current count and the total, for example "Updating
        /// rows 2/5".
        /// </summary>
        private const string StatusUpdatedText = "Updating rows {0}/{1}";
        private const string DeletingRowsMessage = "Deleting Row {0}/{1}";

        public async Task<IEnumerable<MsiDataRow>> CascadeDeleteRows(MsiDataRow rowToDelete, CascadeActionCallbacks callbacks = null, bool interactiveMode = true)
        {
            return await CascadeDeleteRows(rowToDelete.ToSingletonList(), callbacks, interactiveMode);
        }

        /// <summary>
        /// Returns the collected rows, dependents included, so callers see what was removed. An
        /// empty result means nothing was deleted, for example after a cancelled dialog.
        /// </summary>
        public async Task<IEnumerable<MsiDataRow>> CascadeDeleteRows(IEnumerable<MsiDataRow> rowsToDelete, CascadeActionCallbacks callbacks = null, bool interactiveMode = true)
        {
            IEnumerable<MsiDataRow> collectedRows = SelectRowsToDelete(rowsToDelete, interactiveMode);
            await DeleteRows(collectedRows, callbacks);
            return collectedRows;
        }

        public IEnumerable<MsiDataRow> SelectRowsToDelete(MsiDataRow rowToDelete, bool interactiveMode = true)
        {
            return SelectRowsToDelete(rowToDelete.ToSingletonList(), interactiveMode);
        }

        /// <summary>
        /// Empty input returns an empty sequence without building any relationships.
        /// </summary>
        public IEnumerable<MsiDataRow> SelectRowsToDelete(IEnumerable<MsiDataRow> rowsToDelete, bool interactiveMode = true)
        {
            if (rowsToDelete.IsNotEmpty())
            {
                return GetCascadedDeleteRows(rowsToDelete, interactiveMode);
            }
            return Enumerable.Empty<MsiDataRow>();
        }

        /// <summary>
        /// There are three outcomes. With no matching references, only the value is set. With
        /// references, the value is set and the selected references are rewritten if the dialog was
        /// confirmed or the call is non-interactive. An interactive cancel leaves the value
        /// unchanged.
        /// </summary>
        public async Task UpdateAsync(MsiDataObject updatedDataObject, object newValue, bool interactiveMode = true)
        {
            CascadeUpdateViewModel cascadeUpdateViewModel = GetCascadeUpdateReferences(updatedDataObject, interactiveMode);
            if (cascadeUpdateViewModel == null)
            {
                await ExecuteUpdateAsync(updatedDataObject, newValue, Enumerable.Empty<TrackedReference>());
            }
            else if (cascadeUpdateViewModel.IsConfirmed || !interactiveMode)
            {
                await ExecuteUpdateAsync(updatedDataObject, newValue, cascadeUpdateViewModel.GetSelected());
            }
        }

        private async Task DeleteRows(IEnumerable<MsiDataRow> collectedRows, CascadeActionCallbacks callbacks = null)
        {
            if (collectedRows.IsEmpty())
            {
                return;
            }
            WorkerWithProgressDialog worker = new WorkerWithProgressDialog();
            worker.SetMessage(string.Format(DeletingRowsMessage, 0, collectedRows.Count()));
            await worker.ExecuteAction(() =>
            {
                try
                {
                    // All ApplicationEvents are suppressed while rows are deleted, so listeners
                    // are not notified row by row. The finally block lifts the suppression even if
                    // a deletion throws.
                    DependencyManager.Find<ApplicationEventManager>().SuppressForAllThreads<ApplicationEvent>();
                    int deletedRowCount = 0;
                    // Counts deletions across all tables. With 3 rows in two tables, the second
                    // call reports 2/3 and progress 0.667.
                    Action rowDeletedCallback = () =>
                    {
                        ++deletedRowCount;
                        worker.SetMessage(string.Format(DeletingRowsMessage, deletedRowCount, collectedRows.Count()));
                        worker.SetProgress((double) deletedRowCount / collectedRows.Count());
                    };
                    // Rows are grouped by table, so each table receives a single DeleteRows call
                    // with only its own rows.
                    collectedRows.GroupBy((row => row.Table)).ForEach((group =>
                    {
                        group.Key.DeleteRows(group.ToList(), rowDeletedCallback);
                    }));
                    // CompletedBeforeEvent runs while events are still suppressed. Suppression is
                    // then lifted so the single RowsDeletedEvent for all rows is published, and
                    // CompletedAfterEvent runs after it.
                    callbacks?.CompletedBeforeEvent?.Invoke(worker, collectedRows);
                    DependencyManager.Find<ApplicationEventManager>().UnsuppressForAllThreads<ApplicationEvent>();
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new RowsDeletedEvent(collectedRows));
                    callbacks?.CompletedAfterEvent?.Invoke(worker, collectedRows);
                }
                finally
                {
                    DependencyManager.Find<ApplicationEventManager>().UnsuppressForAllThreads<ApplicationEvent>();
                }
            });
        }

        private IEnumerable<MsiDataRow> GetCascadedDeleteRows(IEnumerable<MsiDataRow> rowsToDelete, bool interactiveMode)
        {
            MsiTableRelationshipBuilder relationshipBuilder = new MsiTableRelationshipBuilder();
            // If no row owns a reference that is neither flagged IgnoreCascade nor given an
            // IgnoreCascadeDeleteAction, the rows are returned as given and no dialog is created.
            if (!rowsToDelete.Any((row => relationshipBuilder.BuildOwnedReferences(row).Where((r => !r.IgnoreCascade)).Where((r => !(r.PredefinedReference?.CascadeDeleteAction is IgnoreCascadeDeleteAction))).Any())))
            {
                return rowsToDelete;
            }
            CascadeDeleteViewModel cascadeDeleteViewModel = new CascadeDeleteViewModel(relationshipBuilder);
            cascadeDeleteViewModel.Init(rowsToDelete);
            if (interactiveMode)
            {
                WindowManager.CreateWindow<CascadeUpdateAndDeleteWindow>(cascadeDeleteViewModel, true);
                cascadeDeleteViewModel.ShowModalWindow();
            }
            else
            {
                // Without a window, initialization is awaited directly before the selection is
                // read.
                cascadeDeleteViewModel.WaitInitCompletion();
            }
            // An interactive cancel yields an empty list, so nothing is deleted. In
            // non-interactive mode, the selected rows are returned whatever IsConfirmed holds.
            if (!cascadeDeleteViewModel.IsConfirmed)
            {
                if (interactiveMode)
                {
                    return new List<MsiDataRow>();
                }
            }
            return cascadeDeleteViewModel.GetSelectedRowsForDeletion();
        }

        private CascadeUpdateViewModel GetCascadeUpdateReferences(MsiDataObject updatedDataObject, bool interactiveMode = true)
        {
            // Keeps references that are not ignored and that point at the changed column. A
            // predefined reference lists its columns separated by '|', so "A|B" matches column B.
            // A foreign key matches when any pair's RelatedColumn has that name, and a formatted
            // reference matches on its ReferencedColumn. A reference with none of the three is
            // kept.
            List<TrackedReference> trackedReferenceList = new MsiTableRelationshipBuilder().BuildOwnedReferences(updatedDataObject.Row).Where((r => !r.IgnoreCascade)).Where((r => !(r.PredefinedReference?.CascadeUpdateAction is IgnoreCascadeUpdateAction))).Where((r =>
            {
                if (r.PredefinedReference != null)
                {
                    return r.PredefinedReference.ReferencedColumn.Split('|').Contains(updatedDataObject.Column.ColumnName);
                }
                return r.ForeignKeyReference != null ? r.ForeignKeyReference.ForeignKeyPairs.Any((pair => pair.RelatedColumn.ColumnName.Equals(updatedDataObject.Column.ColumnName))) : r.FormattedTypeReference == null || r.FormattedTypeReference.ReferencedColumn.Equals(updatedDataObject.Column.ColumnName);
            })).ToList();
            if (trackedReferenceList.Count == 0)
            {
                return null;
            }
            CascadeUpdateViewModel cascadeUpdateViewModel = new CascadeUpdateViewModel();
            cascadeUpdateViewModel.Init(trackedReferenceList);
            if (interactiveMode)
            {
                WindowManager.CreateWindow<CascadeUpdateAndDeleteWindow>(cascadeUpdateViewModel, true, true);
                cascadeUpdateViewModel.ShowModalWindow();
            }
            else
            {
                cascadeUpdateViewModel.WaitInitCompletion();
            }
            return cascadeUpdateViewModel;
        }

        private async Task ExecuteUpdateAsync(MsiDataObject updatedDataObject, object newValue, IEnumerable<TrackedReference> referencesToUpdate)
        {
            int counter = 0;
            int total = referencesToUpdate.Count();
            WorkerWithProgressDialog worker = new WorkerWithProgressDialog();
            await worker.ExecuteAction(() =>
            {
                // With no references, or for a stream value, only the value itself is set.
                if (referencesToUpdate.IsEmpty() || updatedDataObject is MsiStreamDataObject)
                {
                    updatedDataObject.Value = newValue;
                }
                else
                {
                    // Builds the row's primary key as it will be after the change: the edited
                    // column takes the new value and the others keep theirs. With key (A, X) and
                    // column A changing to B, the key becomes (B, X).
                    MsiDataRowPrimaryKey dataRowPrimaryKey = new MsiDataRowPrimaryKey(updatedDataObject.Row.Table.GetPrimaryKeyColumns().Select((col =>
                    {
                        if (col.ColumnName.Equals(updatedDataObject.Column.ColumnName))
                        {
                            return newValue.SafeToString();
                        }
                        return updatedDataObject.Row[col.ColumnName].ValueAsString();
                    })));
                    // The old value is kept because formatted references are matched against it.
                    object oldValue = updatedDataObject.Value;
                    updatedDataObject.Value = newValue;
                    // The row is looked up again under the new key, and its cell replaces the data
                    // object, so the reference updates below read from that row.
                    updatedDataObject = updatedDataObject.Table.FindRows().Where(dataRowPrimaryKey).GetSingleResult()[updatedDataObject.Column.ColumnName];
                    foreach (TrackedReference referenceToUpdate in referencesToUpdate)
                    {
                        worker.SetMessage(string.Format(StatusUpdatedText, ++counter, total));
                        worker.SetProgress(counter / (double) total);
                        ExecuteUpdateOnReferences(referenceToUpdate, updatedDataObject, oldValue);
                    }
                }
            });
        }

        /// <summary>
        /// Handles one reference through the first of its predefined, foreign-key or formatted
        /// forms that is set. A reference with none of them is left unchanged.
        /// </summary>
        private void ExecuteUpdateOnReferences(TrackedReference referenceToUpdate, MsiDataObject updatedDataObject, object oldValue)
        {
            if (referenceToUpdate.PredefinedReference != null)
            {
                ActionsExtensions.SafeInvoke(() =>
                {
                    MsiDataObject dataObject = referenceToUpdate.ReferencedRow[referenceToUpdate.PredefinedReference.Column];
                    // A predefined reference with its own CascadeUpdateAction delegates the change
                    // to it; otherwise the value is copied as is.
                    if (referenceToUpdate.PredefinedReference?.CascadeUpdateAction != null)
                    {
                        referenceToUpdate.PredefinedReference?.CascadeUpdateAction.Update(updatedDataObject, dataObject);
                    }
                    else
                    {
                        dataObject.Value = updatedDataObject.Value;
                    }
                });
            }
            else if (referenceToUpdate.ForeignKeyReference != null)
            {
                // Only the columns paired with the changed column are written, each in its own
                // SafeInvoke call.
                referenceToUpdate.ForeignKeyReference.ForeignKeyPairs.Where((x => x.RelatedColumn.Equals(updatedDataObject.Column))).Select((x => x.Column.ColumnName)).ForEach((columnToUpdate =>
                {
                    ActionsExtensions.SafeInvoke(() =>
                    {
                        referenceToUpdate.ReferencedRow[columnToUpdate].Value = updatedDataObject.Value;
                    });
                }));
            }
            else
            {
                if (referenceToUpdate.FormattedTypeReference == null)
                {
                    return;
                }
                ActionsExtensions.SafeInvoke(() =>
                {
                    MsiDataObject dataObject = referenceToUpdate.ReferencedRow[referenceToUpdate.FormattedTypeReference.Column];
                    string originalValue = dataObject.ValueAsString();
                    string oldValueAsString = oldValue.SafeToString();
                    string newValueAsString = updatedDataObject.ValueAsString();
                    // updatedValue accumulates the replacements, so several matches in one string
                    // are all applied before the last assignment.
                    string updatedValue = originalValue;
                    // The old value is matched literally, and the prefix holds no name characters.
                    // With old "A" and new "B", "[#A]" becomes "[#B]", keeping the prefix inside
                    // the brackets.
                    foreach (Match match in Regex.Matches(originalValue, "\\[([^\\w.\\[\\]]*?)(" + Regex.Escape(oldValueAsString) + ")\\]").Cast<Match>())
                    {
                        if (match.Groups.Count >= 3)
                        {
                            string prefix = match.Groups[1].Value;
                            updatedValue = updatedValue.Replace("[" + prefix + oldValueAsString + "]", "[" + prefix + newValueAsString + "]");
                            dataObject.Value = updatedValue;
                        }
                    }
                });
            }
        }
    }
}
