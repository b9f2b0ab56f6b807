/*
 * Wraps a Graph mobile app category with a selection flag for list binding. The IsSelected
 * property generated from the field raises change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Graph.Beta.Models;

namespace SelraTix.Toolbox.UI.Intune
{
    internal partial class SelectableMobileAppCategory : ObservableObject
    {
        private readonly MobileAppCategory _category;
        [ObservableProperty]
        private bool _isSelected = false;

        public SelectableMobileAppCategory(MobileAppCategory category)
        {
            _category = category;
        }

        /// <summary>
        /// Copies the source's selection state and points at the same category object without
        /// cloning it.
        /// </summary>
        public SelectableMobileAppCategory(SelectableMobileAppCategory self)
        {
            _isSelected = self._isSelected;
            _category = self._category;
        }

        public MobileAppCategory Category => _category;
    }
}
