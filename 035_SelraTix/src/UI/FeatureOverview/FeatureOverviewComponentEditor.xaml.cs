/*
 * Code-behind for a component node editor whose two buttons open pop-up cell editors for the
 * Attributes and KeyPath cells of the bound FeatureOverviewComponentNode's row. Each handler reads
 * the lookups for that cell's table and column from CellValueLookupConfig and builds a view model.
 * It shows the pop-up through DataGridCellEditingControlManager, passing the matching text box.
 * When the pop-up closes, the view model's value is copied back into the node.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SelraTix.Commons;
using SelraTix.Config;
using SelraTix.Views;
using SelraTix.ViewModels;

namespace SelraTix.UI.FeatureOverview
{
    public partial class FeatureOverviewComponentEditor
    {
        public FeatureOverviewComponentEditor()
        {
            InitializeComponent();
        }

        private void HandleSelectAttributeButtonClick(object sender, RoutedEventArgs e)
        {
            var node = DataContext as FeatureOverviewComponentNode;
            var msiObject = node.Row["Attributes"];
            // Only the attribute lookup with the lowest Order is used, and First throws if the
            // column has no attribute lookups.
            var lookup = DependencyManager.Find<CellValueLookupConfig>()
                .GetAttributeValueLookups(msiObject.Column.Table.TableName, msiObject.Column.ColumnName)
                .OrderBy(x => x.Order)
                .First();
            var viewModel = new AttributeDataGridCECViewModel(msiObject, lookup);
            var cec = DependencyManager.Find<DataGridCellEditingControlManager>().ShowAttributeCEC(AttributeTextBox, viewModel);
            // The value is written back on every close, with no check of how the pop-up was
            // closed.
            cec.Closed += (o, e2) =>
            {
                node.Attributes = ObjectExtensions.SafeToString(viewModel.Value);
            };
        }

        private void HandleSelectKeyPathButtonClick(object sender, RoutedEventArgs e)
        {
            var node = DataContext as FeatureOverviewComponentNode;
            var msiObject = node.Row["KeyPath"];
            // Attribute lookups are removed, so the KeyPath list offers only the plain value
            // lookups, ordered by Order.
            var lookups = DependencyManager.Find<CellValueLookupConfig>()
                .GetCellValueLookups(msiObject.Column.Table.TableName, msiObject.Column.ColumnName)
                .Except(DependencyManager.Find<CellValueLookupConfig>()
                    .GetAttributeValueLookups(msiObject.Column.Table.TableName, msiObject.Column.ColumnName))
                .OrderBy(x => x.Order);
            var viewModel = new SelectItemCECViewModel(msiObject, lookups);
            var cec = DependencyManager.Find<DataGridCellEditingControlManager>().ShowSelectItemCEC(KeyPathTextBox, viewModel);
            cec.Closed += (o, e2) =>
            {
                node.KeyPath = ObjectExtensions.SafeToString(viewModel.Value);
            };
        }
    }
}
