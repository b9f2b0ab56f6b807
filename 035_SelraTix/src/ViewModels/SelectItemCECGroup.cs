using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    public class SelectItemCECGroup : NotifyPropertyChangedSupport
    {
        private bool _isSelected;
        private SelectItemCECTab _selectedTab;

        public SelectItemCECGroup(SelectItemCECModel model, string title)
        {
            Model = model;
            Title = title;
        }

        public SelectItemCECModel Model { get; }

        public string Title { get; }

        public ObservableList<SelectItemCECTab> Tabs { get; } = new ObservableList<SelectItemCECTab>();

        /// <summary>
        /// Selecting a group deselects the others.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                SetProperty(ref _isSelected, value);
                if (value)
                {
                    Model.OnGroupSelected(this);
                }
            }
        }

        public SelectItemCECTab SelectedTab
        {
            get => _selectedTab;
            set => SetProperty(ref _selectedTab, value);
        }
    }
}
