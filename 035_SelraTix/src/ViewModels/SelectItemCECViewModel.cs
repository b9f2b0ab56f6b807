/*
 * Builds the list of choices for a cell editor that picks a value, and filters those choices as
 * the user types. One constructor takes each foreign key that leads from the edited column and
 * lists the related table's values. The other builds groups and tabs from configured lookups:
 * values pulled from table-editor rows, static lists, or a union of everything already built.
 * Setting Value restarts a 300 ms timer. When it fires, the selected group's selected tab is
 * filtered on the UI thread. SuppressFilter and EnableFilter control whether setting Value
 * restarts that timer.
 */
using SelraTix.Commons;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Presentation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Threading;

namespace SelraTix.ViewModels
{
    public class SelectItemCECViewModel : DefaultMsiDataObjectCECViewModel
    {
        /// <summary>
        /// When false, setting Value updates the cell without scheduling a filter pass.
        /// </summary>
        private bool isFilterEnabled = true;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
        /// FilterSelectables dispatches to the UI thread; 300 ms is the debounce interval.
        /// </summary>
        private readonly Timer filterTimer = new Timer(300);

        public SelectItemCECViewModel(MsiDataObject dataObject) : base(dataObject)
        {
            InitDefaultModel();
            // Stopping the timer inside the handler makes it one-shot, so a burst of Value changes
            // gives one filter pass.
            filterTimer.Elapsed += (o, e) => { FilterSelectables(); filterTimer.Stop(); };
        }

        public SelectItemCECViewModel(MsiDataObject dataObject, IEnumerable<BaseCellValueLookup> valueLookups) : base(dataObject)
        {
            InitModelFromConfig(valueLookups);
            filterTimer.Elapsed += (o, e) => { FilterSelectables(); filterTimer.Stop(); };
        }

        /// <summary>
        /// Assigned by whichever init method the constructor calls, before the timer handler is
        /// attached.
        /// </summary>
        public SelectItemCECModel Model { get; private set; }

        /// <summary>
        /// Creates one group per configured lookup, in config order, with its selection state taken
        /// from IsGroupSelected. If no group ends up selected, the first one is selected, so an
        /// empty lookup list makes First() throw.
        /// </summary>
        private void InitModelFromConfig(IEnumerable<BaseCellValueLookup> valueLookups)
        {
            Model = new SelectItemCECModel(this);
            foreach (var valueLookup in valueLookups)
            {
                var group = new SelectItemCECGroup(Model, valueLookup.Title);
                group.IsSelected = IsGroupSelected(valueLookup, DataObject.Row);
                Model.Groups.Add(group);
                if (valueLookup is ExtractableValueLookup)
                {
                    var lookup = (ExtractableValueLookup)valueLookup;
                    // The key value comes first, so the group's first and initially selected tab
                    // shows the key column itself.
                    var extractables = new List<ExtractableValue> { lookup.KeyValue };
                    extractables.AddRange(lookup.AlternativeValues);
                    foreach (var extractable in extractables)
                    {
                        // Finds a live (not deleted) table with this name in the shared table
                        // editor. If there is none, the tab is still added but stays empty.
                        var extractableTable = DependencyManager.Find<TableEditorViewModel>().Tables.FirstOrDefault(x => x.TableName.Equals(extractable.TableName) && x.SessionState != SessionStateEnum.Deleted);
                        var tab = new SelectItemCECTab(group, extractable.Title);
                        group.Tabs.Add(tab);
                        // Only the first tab created in a group becomes its selected tab.
                        if (group.Tabs.Count == 1)
                        {
                            group.SelectedTab = tab;
                        }

                        if (extractableTable != null)
                        {
                            foreach (var extractableRow in GetExtractableRows(extractableTable, DataObject.Row, lookup.Selector))
                            {
                                // Each row is keyed by its key-value extraction and displayed with
                                // this tab's extraction. Rows that share a key overwrite each
                                // other, and the last one stays.
                                var keyWrapper = ExtractValue(extractableRow, lookup.KeyValue);
                                var cellWrapper = ExtractValue(extractableRow, extractable);
                                var lookupValue = new SelectItemCECValue(keyWrapper, cellWrapper);
                                tab.ValueMap[keyWrapper] = lookupValue;
                            }
                        }
                    }
                }
                else if (valueLookup is StaticValueLookup)
                {
                    var lookup = (StaticValueLookup)valueLookup;
                    var tab = new SelectItemCECTab(group, lookup.Title);
                    foreach (var staticValue in lookup.Values)
                    {
                        // A blank display value falls back to the raw value, so Value "1" with no
                        // DisplayValue shows "1".
                        var lookupValue = new SelectItemCECValue(staticValue.Value, string.IsNullOrEmpty(staticValue.DisplayValue) ? staticValue.Value : staticValue.DisplayValue);
                        tab.ValueMap[lookupValue.Key] = lookupValue;
                    }
                    group.Tabs.Add(tab);
                    if (group.Tabs.Count == 1)
                    {
                        group.SelectedTab = tab;
                    }
                }
                else if (valueLookup is AllValueLookup)
                {
                    var tab = new SelectItemCECTab(group, valueLookup.Title);
                    // Gathers the values of every tab already built, across all groups in the
                    // model, and sorts them by display text. This group is already in
                    // Model.Groups, but its tab is not added until afterwards. Duplicate keys keep
                    // the last value in sorted order.
                    foreach (var value in Model.Groups.SelectMany(x => x.Tabs).SelectMany(x => x.Values).OrderBy(x => x.DisplayValue))
                    {
                        var lookupValue = new SelectItemCECValue(value.Key, value.DisplayValue);
                        tab.ValueMap[lookupValue.Key] = lookupValue;
                    }
                    group.Tabs.Add(tab);
                    group.SelectedTab = tab;
                }
            }

            if (Model.Groups.Where(x => x.IsSelected).IsEmpty())
            {
                Model.Groups.First().IsSelected = true;
            }
        }

        /// <summary>
        /// Reads the IsSelected setting in order: the literal "True" or "False" (bool.ToString
        /// casing, compared case-sensitively), then a type name loadable by Type.GetType. An
        /// instance of that type from DependencyManager decides based on the row. Any other value
        /// means the group is not selected.
        /// </summary>
        private bool IsGroupSelected(BaseCellValueLookup lookup, MsiDataRow row)
        {
            if (true.ToString().Equals(lookup.IsSelected))
            {
                return true;
            }
            else if (false.ToString().Equals(lookup.IsSelected))
            {
                return false;
            }
            else if (lookup.IsSelected.IsNotEmpty() && Type.GetType(lookup.IsSelected) != null)
            {
                var resolver = (IValueResolver<MsiDataRow, bool>)DependencyManager.Find(Type.GetType(lookup.IsSelected));
                return resolver.Resolve(row);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Without a loadable selector type, all active rows are returned. Otherwise a row is kept
        /// only when the selector accepts the pair of edited row and candidate row. ToList
        /// evaluates the selector once per row, here.
        /// </summary>
        private IEnumerable<TableEditorRow> GetExtractableRows(TableEditorTable referencedTable, MsiDataRow referencedRow, string selector)
        {
            if (selector.IsNotEmpty() && Type.GetType(selector) != null)
            {
                var selectorClass = (IConfigSelector)DependencyManager.Find(Type.GetType(selector));
                return referencedTable.ActiveRows.Where(x => selectorClass.Select(referencedRow, x.DatabaseRow)).ToList();
            }
            return referencedTable.ActiveRows;
        }

        /// <summary>
        /// A column name wins over a resolver. If neither is usable, the result is null.
        /// </summary>
        private object ExtractValue(TableEditorRow row, ExtractableValue extractableValue)
        {
            if (extractableValue.ColumnName.IsNotEmpty())
            {
                return row[extractableValue.ColumnName].Value;
            }
            else if (extractableValue.Resolver.IsNotEmpty() && Type.GetType(extractableValue.Resolver) != null)
            {
                var resolver = (IValueResolver<TableEditorRow, string>)DependencyManager.Find(Type.GetType(extractableValue.Resolver));
                return resolver.Resolve(row);
            }
            return null;
        }

        /// <summary>
        /// Scans the foreign keys of the edited column's table for pairs whose column is exactly
        /// the edited column, matching table and column names case-sensitively. Each match becomes
        /// one preselected group with a single tab. That tab lists the related column's values,
        /// each used as both key and display text.
        /// </summary>
        private void InitDefaultModel()
        {
            Model = new SelectItemCECModel(this);
            foreach (var foreignKey in DataObject.Column.Table.ForeignKeys)
            {
                foreach (var foreignPair in foreignKey.ForeignKeyPairs)
                {
                    if (foreignPair.Column.Table.TableName.Equals(DataObject.Column.Table.TableName) && foreignPair.Column.ColumnName.Equals(DataObject.Column.ColumnName))
                    {
                        var relatedColumn = foreignPair.RelatedColumn;
                        var group = new SelectItemCECGroup(Model, relatedColumn.Table.TableName);
                        Model.Groups.Add(group);
                        group.IsSelected = true;
                        var tab = new SelectItemCECTab(group, relatedColumn.Table.TableName);
                        group.Tabs.Add(tab);
                        group.SelectedTab = tab;
                        // Repeated values in the related table collapse into one entry, because
                        // they share a ValueMap key.
                        foreach (var row in foreignKey.RelatedTable.Rows)
                        {
                            var value = row[relatedColumn.ColumnName].Value;
                            var lookupValue = new SelectItemCECValue(value, value);
                            tab.ValueMap[value] = lookupValue;
                        }
                    }
                }
            }
        }

        private void FilterSelectables()
        {
            // The tabs are changed on the UI thread, not on the timer thread. Value is read when
            // the dispatched action runs, so it reflects the latest edit.
            PresentationExtensions.RunOnUIThreadAsync(() =>
            {
                var filter = Value.SafeToString();
                // An empty Value clears the filter rather than filtering on an empty string.
                if (filter.IsNotEmpty())
                {
                    Model.SelectedGroup.SelectedTab.ApplyFilter(filter);
                }
                else
                {
                    Model.SelectedGroup.SelectedTab.RemoveFilter();
                }
            }, DispatcherPriority.Normal);
        }

        public override object Value
        {
            get { return base.Value; }
            // The value is stored before the timer is restarted, so the filter pass that follows
            // reads the new value.
            set
            {
                base.Value = value;
                if (isFilterEnabled)
                {
                    // Stop then Start restarts the full interval. Typing "a", "b", "c" 100 ms
                    // apart gives one filter pass, 300 ms after "c".
                    if (filterTimer.Enabled)
                    {
                        filterTimer.Stop();
                        filterTimer.Start();
                    }
                    else
                    {
                        filterTimer.Start();
                    }
                }
            }
        }

        public void EnableFilter()
        {
            isFilterEnabled = true;
        }

        /// <summary>
        /// Value changes made after this call leave the filter as it is until EnableFilter is
        /// called.
        /// </summary>
        public void SuppressFilter()
        {
            isFilterEnabled = false;
        }
    }
}
