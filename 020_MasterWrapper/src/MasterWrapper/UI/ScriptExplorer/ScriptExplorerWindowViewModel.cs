/*
 * Holds a window's search text and selected tab; assigning SearchText stores it, raises change
 * notification, then passes the new value to every injected searchable view model.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;

namespace MasterWrapper.UI.ScriptExplorer
{
    internal partial class ScriptExplorerWindowViewModel : ObservableObject
    {
        private readonly IEnumerable<ISearchableScriptExplorerViewModel> _searchableViewModels;
        private string _searchText;

        public ScriptExplorerWindowViewModel(IEnumerable<ISearchableScriptExplorerViewModel> searchableViewModels)
        {
            _searchableViewModels = searchableViewModels;
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                SetProperty(ref _searchText, value);
                // Search runs on each assignment, even when SetProperty finds the value unchanged.
                foreach (var vm in _searchableViewModels)
                {
                    vm.Search(value);
                }
            }
        }

        /// <summary>
        /// Generates the notifying SelectedTab property that SelectQuickActionTab sets.
        /// </summary>
        [ObservableProperty]
        private int _selectedTab;

        public void SelectQuickActionTab()
        {
            SelectedTab = 2;
        }
    }
}
