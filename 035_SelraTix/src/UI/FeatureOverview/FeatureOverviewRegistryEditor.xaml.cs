/*
 * Code-behind for the feature overview registry editor control; its constructor only loads the
 * XAML markup.
 */
using System.Windows.Controls;

namespace SelraTix.UI.FeatureOverview
{
    /// <summary>
    /// Interaction logic for FeatureOverviewRegistryEditor.xaml
    /// </summary>
    public partial class FeatureOverviewRegistryEditor : UserControl
    {
        public FeatureOverviewRegistryEditor()
        {
            InitializeComponent();
        }
    }
}
