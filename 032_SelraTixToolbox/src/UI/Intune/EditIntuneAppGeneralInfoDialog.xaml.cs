/*
 * Code-behind for a general-info editor that, once loaded, preselects the first category and
 * places the category drop-down's popup below its combo box.
 */
using CommunityToolkit.WinUI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using System.Linq;

namespace SelraTix.Toolbox.UI.Intune
{
    public partial class EditIntuneAppGeneralInfoDialog : UserControl
    {
        /// <summary>
        /// Yields null when DataContext holds any other type.
        /// </summary>
        internal IntuneAppGeneralInfo? ViewModel => DataContext as IntuneAppGeneralInfo;

        public EditIntuneAppGeneralInfoDialog()
        {
            InitializeComponent();
            CategoriesComboBox.Loaded += CategoriesComboBox_Loaded;
        }

        private void CategoriesComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            CategoriesComboBox.SelectedItem = ViewModel.Categories.FirstOrDefault();
            // FindDescendant walks the visual tree, which is why this runs from the Loaded
            // handler.
            if (CategoriesComboBox.FindDescendant<Popup>() is { } popup)
            {
                popup.PlacementTarget = CategoriesComboBox;
                popup.DesiredPlacement = PopupPlacementMode.Bottom;
            }
        }
    }
}
