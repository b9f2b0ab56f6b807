/*
 * View model for one selectable Intune app category in a multi-select list. Each item points to
 * the shared general-info object, whose Categories collection holds all items. Whenever an item's
 * check state changes, it recounts the checked items. It writes a summary to the display value of
 * the general info's SelectedCategory. The copy constructor rebinds an existing item to another
 * general-info object, keeping its category and check state.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Graph.Beta.Models;
using System.Collections.ObjectModel;
using System.Linq;

namespace SelraTix.Toolbox.ViewModels
{
    internal partial class SelectableMobileAppCategory : ObservableObject
    {
        private readonly IntuneAppGeneralInfo _generalAppInfo;
        private readonly MobileAppCategory _category;

        [ObservableProperty]
        private static string? _selectedCountDisplayValue;
        [ObservableProperty]
        private bool _isChecked;

        /// <summary>
        /// Copies the check state directly into the field, so no recount is triggered here.
        /// </summary>
        public SelectableMobileAppCategory(SelectableMobileAppCategory self, IntuneAppGeneralInfo generalAppInfo)
        {
            _generalAppInfo = generalAppInfo;
            _isChecked = self._isChecked;
            _category = self._category;
        }

        public SelectableMobileAppCategory(IntuneAppGeneralInfo generalAppInfo, MobileAppCategory category)
        {
            _generalAppInfo = generalAppInfo;
            _isChecked = false;
            _category = category;
        }

        public MobileAppCategory Category => _category;

        /// <summary>
        /// With exactly one checked item the summary is that category's display name; otherwise it
        /// is the count, e.g. 0 gives "0 selected" and 3 gives "3 selected". Nothing is written
        /// when no SelectedCategory is set.
        /// </summary>
        public void SetCategoryCount(ObservableCollection<SelectableMobileAppCategory> categories)
        {
            if (_generalAppInfo.SelectedCategory is null)
                return;

            var selectedItems = categories.Where(x => x.IsChecked);
            int selectedCount = selectedItems.Count();

            if (selectedCount == 1)
            {
                _generalAppInfo.SelectedCategory.SelectedCountDisplayValue = selectedItems.FirstOrDefault()?.Category.DisplayName;
            }
            else
            {
                _generalAppInfo.SelectedCategory.SelectedCountDisplayValue = $"{selectedCount} selected";
            }
        }

        /// <summary>
        /// Called by the generated IsChecked setter only when the value actually changes, so the
        /// summary stays in step with every toggle.
        /// </summary>
        partial void OnIsCheckedChanged(bool value)
        {
            SetCategoryCount(_generalAppInfo.Categories);
        }
    }
}
