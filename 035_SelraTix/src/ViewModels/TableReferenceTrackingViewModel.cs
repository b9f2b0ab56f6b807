/*
 * Holds the references built for one MSI row and the entry the user has selected. A double-click
 * moves the registered table editor to the referenced row. The view is cleared when a database is
 * closed.
 */
using System.Collections.Generic;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Events;
using SelraTix.Presentation;
using SelraTix.TableReferences;
using SelraTix.ViewModels;

namespace SelraTix.ViewModels
{
    public class TableReferenceTrackingViewModel : NotifyPropertyChangedSupport
    {

        private IList<TrackedReference> _trackedReferences;
        private TrackedReference _currentItem;

        public TrackedReference CurrentItem
        {
            get => _currentItem;
            set => SetProperty(ref _currentItem, value);
        }
        
        public IList<TrackedReference> TrackedReferences
        {
            get => _trackedReferences;
            set => SetProperty(ref _trackedReferences, value);
        }

        public void DoubleClickOnRowAction()
        {
            // With nothing selected, a double-click does nothing. The table is set before the row
            // so the primary key is applied after the target table is chosen.
            if(_currentItem != null )
            {
                string table = _currentItem.ReferencedRow.Table.TableName;
                MsiDataRowPrimaryKey primaryKey = _currentItem.ReferencedRow.PrimaryKey;
                
                DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(table);
                DependencyManager.Find<TableEditorViewModel>().SetSelectedRow(primaryKey);
            }
        }

        [EventListener(Event = typeof(DatabaseClosedEvent))]
        public void ClearView()
        {
            CurrentItem = null;
            // The list is emptied in place before it is dropped, so anyone holding the same list
            // sees it empty. The null check covers a view that was never built.
            TrackedReferences?.Clear();
            TrackedReferences = null;
        }

        public void BuildReferencesForRow(MsiDataRow row)
        {
            var msiTableRelationshipBuilder = new MsiTableRelationshipBuilder();
            // Each call replaces the whole list, and the setter raises change notice.
            TrackedReferences = msiTableRelationshipBuilder.BuildReferences(row);
        }
    }
}
