using System.Linq;

using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    /// <summary>
    /// The value lists of the select-item cell editor: groups (one per lookup or related table),
    /// each with tabs of selectable values; one group is selected at a time.
    /// </summary>
    public class SelectItemCECModel : NotifyPropertyChangedSupport
    {
        public SelectItemCECModel(SelectItemCECViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public SelectItemCECViewModel ViewModel { get; }

        public ObservableList<SelectItemCECGroup> Groups { get; } = new ObservableList<SelectItemCECGroup>();

        public SelectItemCECGroup SelectedGroup => Groups.FirstOrDefault(x => x.IsSelected);

        internal void OnGroupSelected(SelectItemCECGroup group)
        {
            foreach (var other in Groups.Where(x => x != group && x.IsSelected))
            {
                other.IsSelected = false;
            }

            OnPropertyChanged(nameof(SelectedGroup));
        }
    }
}
