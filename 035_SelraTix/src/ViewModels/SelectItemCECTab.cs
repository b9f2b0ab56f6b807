using System;
using System.Collections.Generic;
using System.Linq;

using SelraTix.Commons;
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    /// <summary>
    /// One list of selectable values, keyed by the value written to the cell. A filter shows only
    /// the values whose key or display text contains it (any case). Selecting a value puts its key
    /// into the editor without filtering again.
    /// </summary>
    public class SelectItemCECTab : NotifyPropertyChangedSupport
    {
        private string _filter;
        private SelectItemCECValue _selectedValue;

        public SelectItemCECTab(SelectItemCECGroup group, string title)
        {
            Group = group;
            Title = title;
        }

        public SelectItemCECGroup Group { get; }

        public string Title { get; }

        public IDictionary<object, SelectItemCECValue> ValueMap { get; } = new Dictionary<object, SelectItemCECValue>();

        public IEnumerable<SelectItemCECValue> Values => _filter.IsEmpty()
            ? ValueMap.Values.ToList()
            : ValueMap.Values.Where(x => x.Key.SafeToString().Contains(_filter, StringComparison.OrdinalIgnoreCase) ||
                                         x.DisplayValue.SafeToString().Contains(_filter, StringComparison.OrdinalIgnoreCase)).ToList();

        public SelectItemCECValue SelectedValue
        {
            get => _selectedValue;
            set
            {
                SetProperty(ref _selectedValue, value);
                if (value != null)
                {
                    var viewModel = Group.Model.ViewModel;
                    viewModel.SuppressFilter();
                    viewModel.Value = value.Key;
                    viewModel.EnableFilter();
                }
            }
        }

        public void ApplyFilter(string filter)
        {
            _filter = filter;
            OnPropertyChanged(nameof(Values));
        }

        public void RemoveFilter()
        {
            _filter = null;
            OnPropertyChanged(nameof(Values));
        }
    }
}
