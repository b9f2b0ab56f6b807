using System;
using System.Collections.Generic;
using SelraTix.Database;
using SelraTix.Presentation;

namespace SelraTix.Models
{
    /// <summary>
    /// Base of the Smart UI editor models: one model edits one table row (Row; models over several
    /// rows pass null). Writes that must wait until the row is in its table are queued per key by
    /// ScheduleCommit and run by CommitChanges.
    /// </summary>
    public abstract class GenericSmartUIEditorModel : NotifyDataErrorInfoSupport
    {
        protected GenericSmartUIEditorModel(MsiDataRow row)
        {
            Row = row;
        }

        public MsiDataRow Row { get; protected set; }

        /// <summary>
        /// Queued writes by key; a later write under the same key replaces the earlier one.
        /// </summary>
        protected IDictionary<string, Action> CommitQueue { get; } = new Dictionary<string, Action>();

        /// <summary>
        /// Runs the write at once while the row is in its table, otherwise queues it until
        /// CommitChanges.
        /// </summary>
        public virtual void ScheduleCommit(string columnName, Action action)
        {
            if (Row != null && Row.AddedToTable)
            {
                action();
            }
            else
            {
                CommitQueue[columnName] = action;
            }
        }

        /// <summary>
        /// Writes the value into the row's column, at once or on commit (see above).
        /// </summary>
        public void ScheduleCommit(string columnName, object value)
        {
            ScheduleCommit(columnName, () => Row[columnName].Value = value);
        }

        /// <summary>
        /// Runs the queued writes in the order they were scheduled, then empties the queue.
        /// </summary>
        public virtual void CommitChanges()
        {
            foreach (var action in new List<Action>(CommitQueue.Values))
            {
                action();
            }

            CommitQueue.Clear();
        }

        /// <summary>
        /// Drops the queued writes and shows the row's values again.
        /// </summary>
        public virtual void CancelChanges()
        {
            CommitQueue.Clear();
            Refresh();
        }

        /// <summary>
        /// Raises a change of every property, so bindings read the row again.
        /// </summary>
        public virtual void Refresh()
        {
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Points the model at the row that replaced its row (a primary key change deletes the row
        /// and adds a new one).
        /// </summary>
        public void Replace(MsiDataRow row)
        {
            Row = row;
            Refresh();
        }
    }
}
