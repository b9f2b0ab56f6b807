using SelraTix.Database;
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.UI.FeatureOverview
{
    /// <summary>
    /// Interaction logic for FeatureOverviewMakeSelectionView.xaml
    /// </summary>
    public partial class FeatureOverviewMakeSelectionView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FeatureOverviewMakeSelectionView()
        {
            // Placeholder view shown when nothing is selected; it has no behaviour of its own.
            InitializeComponent();
        }
    }
}
