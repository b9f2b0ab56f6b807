/*
 * Manages tables whose rows carry stream cells, keeping the _Streams view and the cells' temp
 * files in step with row changes. A primary key is changed by building a copy of the row with the
 * new key, deleting the old record and inserting the new one through a view, then swapping the
 * rows in memory. Once rows sit in a table that is in the database, their stream cells read from
 * the database, so their pending temp files are deleted. Key changes, additions and deletions on a
 * table in the database refresh _Streams and publish events, with _Streams and _Storages handled
 * as special cases.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database.Events;
using SelraTix.Database.Config;
using SelraTix.Database.Exceptions;
using Microsoft.Deployment.WindowsInstaller;

namespace SelraTix.Database
{
    public class MsiStreamsTable : MsiDataTable
    {
        internal MsiStreamsTable(MsiDatabase database, TableInfo tableInfo) : base(database, tableInfo)
        {
        }

        internal MsiStreamsTable(MsiDatabase database, PredefinedTable predefinedTable) : base(database, predefinedTable)
        {
        }


        internal MsiStreamsTable(MsiDatabase database, MsiDataTable createFromTable) : base(database, createFromTable)
        {
        }

        #region switching virtual keys

        /// <summary>
        /// The new key may contain only letters, digits, underscores and dots: "Icon.1" passes, and
        /// "My Icon" fails on the space.
        /// </summary>
        public override void UpdatePrimaryKey(MsiDataRowPrimaryKey currentKey, string updatedPKColumn, object incomingValue)
        {
            var rowToDelete = RowsInternal[currentKey];
            var newRow = CreateRow();

            foreach (var column in Columns)
            {
                if (updatedPKColumn.Equals(column.ColumnName))
                {
                    if (!Regex.IsMatch(incomingValue.SafeToString(), "^[a-zA-Z0-9\\_\\.]+$"))
                    {
                        throw new UnsupportedValueException("'" + incomingValue + "' contains illegal characters which are not supported in stream identifier column");
                    }
                    newRow[column.ColumnName].Value = incomingValue;
                    continue;
                }

                // The stream cell setter reads the whole source stream before returning, so
                // closing that stream afterwards loses nothing.
                var value = rowToDelete[column.ColumnName].Value;

                newRow[column.ColumnName].Value = value;

                if (value is Stream)
                {
                    ((Stream)value).Close();
                }
            }

            ValidatePrimaryKey(newRow);

            if (AddedToDatabase)
            {
                // A view is opened only when none is open, and only a view opened here is closed,
                // so a caller's open view is left in place.
                bool closeView = View == null;
                try
                {
                    if (closeView)
                    {
                        OpenView();
                    }
                    using (var prevRecord = Database.CreateRecord(rowToDelete))
                    {
                        // Seek finds the old record by its key before Delete removes it; the new
                        // row then goes in as a fresh record.
                        View.Seek(prevRecord);
                        View.Delete(prevRecord);
                    }
                    using (var newRecord = Database.CreateRecord(newRow))
                    {
                        View.Insert(newRecord);
                    }
                    Database.DatabaseModified();
                }
                finally
                {
                    if (closeView)
                    {
                        CloseView();
                    }
                }

                RowsInternal.Remove(rowToDelete);
                RowsInternal.Add(newRow);

                // The new row's data is now in the database, so its pending temp files are
                // deleted.
                ClearTempStream(newRow.ToSingletonList());

                RefreshAndTriggerEvents(() => { DependencyManager.Find<ApplicationEventManager>()?.PublishEvent(new PrimaryKeyModifiedEvent(newRow, rowToDelete, updatedPKColumn)); });
            }
            else
            {
                // Outside the database only the in-memory rows change, and the temp files stay for
                // the later write.
                RowsInternal.Remove(rowToDelete);
                RowsInternal.Add(newRow);
            }
        }

        #endregion

        internal void ClearTempStream()
        {
            ClearTempStream(Rows);
        }

        internal void ClearTempStream(IEnumerable<MsiDataRow> addedRows)
        {
            foreach (var row in addedRows)
            {
                foreach (var column in row.Table.Columns)
                {
                    var cell = row[column.ColumnName];
                    if (cell is MsiStreamDataObject)
                    {
                        ((MsiStreamDataObject)cell).ClearTempStream();
                    }
                }
            }
        }

        /// <summary>
        /// Only rows in a table in the database drop their temp files, because pending rows still
        /// read their data from them through Value.
        /// </summary>
        protected override void OnRowsAdded(IEnumerable<MsiDataRow> addedRows)
        {
            if (AddedToDatabase)
            {
                ClearTempStream(addedRows);
                RefreshAndTriggerEvents(() => { DependencyManager.Find<ApplicationEventManager>()?.PublishEvent(new RowsAddedEvent(addedRows.ToList())); });
            }
        }

        protected override void OnRowsDeleted(IEnumerable<MsiDataRow> deletedRows)
        {
            if (AddedToDatabase)
            {
                RefreshAndTriggerEvents(() => { DependencyManager.Find<ApplicationEventManager>()?.PublishEvent(new RowsDeletedEvent(deletedRows.ToList())); });
            }
        }

        /// <summary>
        /// For other tables, _Streams is refreshed before the given event fires, so listeners see
        /// the new stream list, and a TableModifiedEvent for _Streams follows. For _Streams and
        /// _Storages only the given event fires.
        /// </summary>
        private void RefreshAndTriggerEvents(Action triggerEvent = null)
        {
            if (!"_Streams".Equals(TableName) && !"_Storages".Equals(TableName))
            {
                Database.RefreshTableByName("_Streams");
                triggerEvent?.Invoke();
                DependencyManager.Find<ApplicationEventManager>()?.PublishEvent(new TableModifiedEvent(Database.FindTable("_Streams")));
            }
            else
            {
                triggerEvent?.Invoke();
            }
        }
    }
}
