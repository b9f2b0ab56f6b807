/*
 * An observable list of table editor rows that also keeps a primary-key dictionary, so a row can
 * be found by key as well as by position. Every change to Items and _indexes, whether bulk,
 * single-item or an in-place sort, happens under _syncLock, and the notifications are raised after
 * the lock is released. Bulk operations and sorts raise one Reset instead of per-item events. The
 * same lock is registered for WPF collection synchronization, and ITypedList exposes the owning
 * table's columns as the rows' bindable properties.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;
using SelraTix.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Threading;

using SelraTix.WPF.Commons;


namespace SelraTix.Models
{
    public class TableEditorRowList : ObservableCollection<TableEditorRow>, ITypedList
    {
        /// <summary>
        /// Rank used by SortChangesFirst, where a lower number sorts earlier: added rows come
        /// first, then deleted, then modified, then unchanged rows.
        /// </summary>
        private static readonly IDictionary<SessionStateEnum, int> SortByChangesOrder =
            new Dictionary<SessionStateEnum, int>
            {
                [SessionStateEnum.Added]    = 0,
                [SessionStateEnum.Deleted]  = 1,
                [SessionStateEnum.Modified] = 2,
                [SessionStateEnum.Normal]   = 3
            };

        /// <summary>
        /// Property names raised after each change; "Item[]" is the name WPF bindings watch for
        /// indexer changes.
        /// </summary>
        private const string CountString = "Count";
        private const string IndexerName = "Item[]";

        /// <summary>
        /// Guards Items and _indexes together, and is also handed to
        /// EnableCollectionSynchronization so the binding system takes the same lock when it reads
        /// the list.
        /// </summary>
        private readonly object _syncLock;
        private readonly TableEditorTable _table;
        /// <summary>
        /// Key-to-row mirror of Items. Rows are stored by indexer assignment, so a duplicate key
        /// keeps only the last row added under it.
        /// </summary>
        private readonly IDictionary<MsiDataRowPrimaryKey, TableEditorRow> _indexes;

        public TableEditorRowList(TableEditorTable table)
        {
            _syncLock = new object();
            _table = table;
            _indexes = new SafeKeyAccessDictionary<MsiDataRowPrimaryKey, TableEditorRow>();

            // Registration runs through the UI dispatcher at Normal priority, so it can take
            // effect after the constructor has returned.
            new Action(() => BindingOperations.EnableCollectionSynchronization(this, _syncLock))
                .RunOnUIThreadAsync(DispatcherPriority.Normal);
        }

        /// <summary>
        /// Resolves through the dictionary rather than by scanning Items; the result for an unknown
        /// key is whatever SafeKeyAccessDictionary returns.
        /// </summary>
        public TableEditorRow this[MsiDataRowPrimaryKey key]
        {
            get
            {
                return _indexes[key];
            }
        }

        /// <summary>
        /// Appends every row in a single lock and then raises one Reset, so bound views rebuild
        /// once rather than once per row. CheckReentrancy throws if a CollectionChanged handler
        /// tries to change the list during a notification.
        /// </summary>
        public void AddRange(IEnumerable<TableEditorRow> range)
        {
            CheckReentrancy();

            lock (_syncLock)
            {
                foreach (var rowToAdd in range)
                {
                    Items.Add(rowToAdd);
                    _indexes[rowToAdd.PrimaryKey] = rowToAdd;
                }
            }

            // Raised outside the lock, so handlers that read the list are not running while
            // _syncLock is held.
            OnPropertyChanged(new PropertyChangedEventArgs(CountString));
            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void RemoveRange(IEnumerable<TableEditorRow> range)
        {
            CheckReentrancy();

            lock (_syncLock)
            {
                foreach (var rowToRemove in range)
                {
                    // Remove drops only the first equal occurrence and does nothing if the row is
                    // absent; the key is removed from _indexes in either case.
                    Items.Remove(rowToRemove);
                    _indexes.Remove(rowToRemove.PrimaryKey);
                }
            }

            OnPropertyChanged(new PropertyChangedEventArgs(CountString));
            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Clears and refills inside one lock, so a synchronized reader never sees the empty state
        /// between the two steps.
        /// </summary>
        public void Reset(IEnumerable<TableEditorRow> range)
        {
            CheckReentrancy();

            lock (_syncLock)
            {
                Items.Clear();
                _indexes.Clear();

                foreach (var rowToAdd in range)
                {
                    Items.Add(rowToAdd);
                    _indexes[rowToAdd.PrimaryKey] = rowToAdd;
                }
            }

            OnPropertyChanged(new PropertyChangedEventArgs(CountString));
            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Raises the usual three notifications without changing any content, which makes bindings
        /// re-read rows whose values changed in place.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(CountString));
            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Sorts in place with StrCmpLogicalW on each row's value for the column; digit runs
        /// compare as numbers, so "Row2" comes before "Row10". The cast holds because
        /// ObservableCollection's parameterless constructor backs Items with a List. List.Sort is
        /// unstable, so rows with equal values may change order.
        /// </summary>
        public void SortAsc(TableEditorColumn sortByColumn)
        {
            lock (_syncLock)
            ((List<TableEditorRow>)Items).Sort(
                (a, b) => NativeMethods.StrCmpLogicalW(
                    a[sortByColumn.ColumnName].ValueAsString(),
                    b[sortByColumn.ColumnName].ValueAsString()));

            // Stores the direction on the column, so callers can read back which way it is sorted.
            sortByColumn.SortDirection = SortDirection.Ascending;

            OnPropertyChanged(new PropertyChangedEventArgs(CountString));
            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void SortDesc(TableEditorColumn sortByColumn)
        {
            // Negating the comparison reverses the ascending order, and equal values still compare
            // as 0.
            lock (_syncLock)
            ((List<TableEditorRow>)Items).Sort(
                (a, b) => -1 * NativeMethods.StrCmpLogicalW(
                    a[sortByColumn.ColumnName].ValueAsString(),
                    b[sortByColumn.ColumnName].ValueAsString()));

            sortByColumn.SortDirection = SortDirection.Descending;

            OnPropertyChanged(new PropertyChangedEventArgs(CountString));
            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Rows with the same state are ordered by primary key, which keeps the order repeatable
        /// even though the sort is unstable. For example, an Added row (rank 0) always comes before
        /// a Normal row (rank 3), and two Modified rows fall back to their keys.
        /// </summary>
        public void SortChangesFirst()
        {
            lock (_syncLock)
            ((List<TableEditorRow>)Items).Sort((a ,b) =>
            {
                var compareResult = SortByChangesOrder[a.SessionState].CompareTo(SortByChangesOrder[b.SessionState]);

                if (compareResult == 0)
                {
                    return a.PrimaryKey.CompareTo(b.PrimaryKey);
                }

                return compareResult;
            });

            OnPropertyChanged(new PropertyChangedEventArgs(CountString));
            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// The caller's comparer decides the order, and ties fall back to the primary key as in
        /// SortChangesFirst.
        /// </summary>
        public void SortBy(IComparer<TableEditorRow> comparer)
        {
            lock (_syncLock)
            ((List<TableEditorRow>)Items).Sort((a, b) =>
            {
                var compareResult = comparer.Compare(a, b);

                if (compareResult == 0)
                {
                    return a.PrimaryKey.CompareTo(b.PrimaryKey);
                }

                return compareResult;
            });

            OnPropertyChanged(new PropertyChangedEventArgs(CountString));
            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            return GetPropertyDescriptorCollection(_table);
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return _table.TableName;
        }

        /// <summary>
        /// Runs for Collection.Clear and empties the list and the key index together.
        /// </summary>
        protected override void ClearItems()
        {
            CheckReentrancy();

            lock (_syncLock)
            {
                Items.Clear();
                _indexes.Clear();
            }

            OnPropertyChanged(new PropertyChangedEventArgs(CountString));
            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// The row is fetched by position first so the Remove event can report both the row and its
        /// index.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            CheckReentrancy();

            var removedItem = Items.ElementAt(index);

            lock (_syncLock)
            {
                Items.Remove(removedItem);
                _indexes.Remove(removedItem.PrimaryKey);
            }

            OnPropertyChanged(new PropertyChangedEventArgs(CountString));
            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            // Single-item changes raise a precise event with its index, so views can update
            // incrementally rather than rebuilding.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItem, index));
        }

        protected override void InsertItem(int index, TableEditorRow item)
        {
            CheckReentrancy();

            lock (_syncLock)
            {
                Items.Insert(index, item);
                _indexes[item.PrimaryKey] = item;
            }

            OnPropertyChanged(new PropertyChangedEventArgs(CountString));
            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        /// <summary>
        /// _indexes is left untouched because moving a row changes its position but not its key,
        /// and Count is not raised because the count stays the same.
        /// </summary>
        protected override void MoveItem(int oldIndex, int newIndex)
        {
            CheckReentrancy();

            var removedItem = Items.ElementAt(oldIndex);

            lock (_syncLock)
            {
                Items.Remove(removedItem);
                Items.Insert(newIndex, removedItem);
            }

            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            OnCollectionChanged(
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Move,
                    removedItem,
                    newIndex,
                    oldIndex));
        }

        /// <summary>
        /// Swaps the old row's key entry for the new row's; Count is not raised because the number
        /// of rows is unchanged.
        /// </summary>
        protected override void SetItem(int index, TableEditorRow newItem)
        {
            CheckReentrancy();

            var removedItem = Items.ElementAt(index);

            lock (_syncLock)
            {
                Items.Remove(removedItem);
                _indexes.Remove(removedItem.PrimaryKey);

                Items.Insert(index, newItem);
                _indexes[newItem.PrimaryKey] = newItem;
            }

            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, removedItem, newItem, index));
        }

        /// <summary>
        /// Fills a descriptor array sized to the column count, in the table's column order.
        /// </summary>
        private PropertyDescriptorCollection GetPropertyDescriptorCollection(TableEditorTable table)
        {
            var columns = new PropertyDescriptor[table.Columns.Count];
            var n = 0;

            foreach (var column in table.Columns)
            {
                columns[n] = new TableEditorColumnPropertyDescriptor(column);
                n++;
            }

            return new PropertyDescriptorCollection(columns);
        }
    }
}
