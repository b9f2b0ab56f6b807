/*
 * Drives the editor for Property table rows. It adds a text filter over property names and values
 * and a command that adds or removes registry AppSearch entries for every selected property
 * through IAppSearchService. It also moves a model to the new row when a row's primary key is
 * replaced. The checked state of the AppSearch toggle is fetched again from the service whenever
 * the selection changes. New rows are committed and added to their table, and the table is added
 * to the database if it is not already there.
 */
using System;
using System.Linq;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Config;
using SelraTix.Database.Events;
using SelraTix.Msi.Builder;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using System.Collections.Specialized;

namespace SelraTix.UI.Property
{
    public class PropertyEditorViewModel : GenericSmartUIEditorViewModel<PropertyEditorModel>
    {
        private string _filterText;
        public PropertyEditorViewModel()
        {
            // The bool argument is the toggle's new checked state; the command is enabled only
            // while something is selected.
            AddPropertyToAppSearchCommand = new CommandDelegate<bool>(AddPropertyToAppSearch, (isChecked) => { return SelectedModels.IsNotEmpty(); });
            SelectedModels.CollectionChanged += SelectedModels_CollectionChanged;
        }
        public ICommand AddPropertyToAppSearchCommand { get; private set; }
        public string FilterText
        {
            get
            {
                return _filterText;
            }
            set
            {
                SetProperty(ref _filterText, value);
                OnFilterTextChanged(_filterText);
            }
        }
        /// <summary>
        /// True only when the service reports the selected properties as already in AppSearch; an
        /// empty selection returns false without asking the service.
        /// </summary>
        public bool IsAddPropertyToAppSearchChecked
        {
            get
            {
                if (SelectedModels.IsEmpty())
                {
                    return false;
                }
                var PropertyNameList = (from model in SelectedModels select model.Row["Property"].ValueAsString()).ToList();
                return DependencyManager.Find<IAppSearchService>().IsAddPropertyToAppSearchChecked(PropertyNameList);
            }
        }
        public override void OnPrimaryKeyModified(PrimaryKeyModifiedEvent appEvent)
        {
            // Events for other tables are ignored; the model that held the deleted row is switched
            // to the row that replaced it.
            if (appEvent.DeletedRow.Table.TableName.Equals(GetManagedTableName()))
            {
                // Expects at most one model with the old key; SingleOrDefault throws on
                // duplicates.
                var model = Models.SingleOrDefault(x => x.Row.PrimaryKey.Equals(appEvent.DeletedRow.PrimaryKey));
                if (model != null)
                {
                    model.Replace(appEvent.AddedRow);
                }
            }
        }
        protected override string GetLoadingDisplayValue()
        {
            return "Loading Property Editor";
        }
        protected override string GetManagedTableName()
        {
            return "Property";
        }
        /// <summary>
        /// Pending edits are committed before the row is added, and the table itself is added to
        /// the database when it is not there yet.
        /// </summary>
        protected override void InsertNew()
        {
            EditedModel.CommitChanges();
            EditedModel.Row.Table.AddRow(EditedModel.Row);
            if (!EditedModel.Row.Table.AddedToDatabase)
            {
                EditedModel.Row.Table.Database.AddTable(EditedModel.Row.Table);
            }
        }
        /// <summary>
        /// Each selected property gets its own service call; checking creates a registry AppSearch
        /// entry and unchecking removes it.
        /// </summary>
        private void AddPropertyToAppSearch(bool isChecked)
        {
            if (isChecked)
            {
                AddPropertyToAppSearchChecked();
            }
            else
            {
                AddPropertyToAppSearchUnchecked();
            }
        }
        private void AddPropertyToAppSearchChecked()
        {
            foreach (PropertyEditorModel model in SelectedModels)
            {
                DependencyManager.Find<IAppSearchService>().CreateRegistryAppSearchForProperty(model.Row["Property"].ValueAsString());
            }
        }
        private void AddPropertyToAppSearchUnchecked()
        {
            foreach (PropertyEditorModel model in SelectedModels)
            {
                DependencyManager.Find<IAppSearchService>().RemoveRegistryAppSearchForProperty(model.Row["Property"].ValueAsString());
            }
        }
        /// <summary>
        /// An empty filter shows every model. Otherwise a model is shown when the text occurs,
        /// ignoring case, in its Property or Value, so the filter ab shows a property named TABLE.
        /// Models with an empty Property keep their current visibility.
        /// </summary>
        private void OnFilterTextChanged(string filterText)
        {
            foreach (PropertyEditorModel model in Models)
            {
                if (filterText.IsEmpty())
                {
                    model.IsVisible = true;
                }
                else if (model.Property.IsNotEmpty())
                {
                    model.IsVisible = (model.Property.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0) || (model.Value.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0);
                }
            }
        }
        private void SelectedModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // It is not bound to any display element,
            // so it needs to track and refresh anytime we DO have any changes to the models
            OnPropertyChanged("IsAddPropertyToAppSearchChecked");
        }
    }
}
