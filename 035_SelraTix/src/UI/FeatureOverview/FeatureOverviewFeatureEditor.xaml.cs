/*
 * Code-behind for the feature editor panel, whose DataContext is a feature node. Two button
 * handlers each open a cell-editing popup anchored on a text box: one for the row's Attributes
 * cell and one for its Feature_Parent cell.
 */
using SelraTix.Commons;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.ViewModels;
using SelraTix.Views;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.UI.FeatureOverview
{
    /// <summary>
    /// Interaction logic for FeatureOverviewFeatureEditor.xaml
    /// </summary>
    public partial class FeatureOverviewFeatureEditor : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FeatureOverviewFeatureEditor()
        {
            InitializeComponent();
        }

        private void HandleSelectAttributeButtonClick(object sender, RoutedEventArgs e)
        {
            var dataContext = DataContext as FeatureOverviewFeatureNode;
            var attributeField = dataContext.Row["Attributes"];
            // Attribute lookups are fetched for this row's own table and column and sorted by
            // Order, so First takes the lowest-ordered lookup, and LINQ First throws if none
            // exist.
            var attributeValueLookups = DependencyManager.Find<CellValueLookupConfig>().GetAttributeValueLookups(attributeField.Column.Table.TableName, attributeField.Column.ColumnName).OrderBy(x => x.Order);
            var viewModel = new AttributeDataGridCECViewModel(attributeField, attributeValueLookups.First());
            // When the popup closes, its value is pushed back through the node's Attributes setter
            // so the property-changed notification reaches the bound text box.
            DependencyManager.Find<DataGridCellEditingControlManager>().ShowAttributeCEC(AttributeTextBox, viewModel).Closed += (o, e2) =>
            {
                dataContext.Attributes = viewModel.Value.SafeToString();
            };
        }

        private void HandleSelectFeatureParentButtonClick(object sender, RoutedEventArgs e)
        {
            var dataContext = DataContext as FeatureOverviewFeatureNode;
            var featureField = dataContext.Row["Feature_Parent"];
            // This popup receives the Feature_Parent field itself and has no Closed callback
            // attached here.
            var viewModel = new SelectItemCECViewModel(featureField);
            DependencyManager.Find<DataGridCellEditingControlManager>().ShowSelectItemCEC(FeatureParentTextBox, viewModel);            
        }        
    }
}
