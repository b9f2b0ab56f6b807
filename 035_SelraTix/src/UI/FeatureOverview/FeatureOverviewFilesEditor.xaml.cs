/*
 * Code-behind for the file editor panel, whose DataContext is a file node. Its single handler
 * opens the attribute-editing popup for that row's Attributes cell and writes the result back
 * through the node when the popup closes.
 */
using SelraTix.Commons;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.ViewModels;
using SelraTix.Views;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.UI.FeatureOverview
{
    /// <summary>
    /// Interaction logic for FeatureOverviewFilesEditor.xaml
    /// </summary>
    public partial class FeatureOverviewFilesEditor : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FeatureOverviewFilesEditor()
        {
            InitializeComponent();
        }
        
        private void HandleSelectAttributeButtonClick(object sender, RoutedEventArgs e)
        {
            var dataContext = DataContext as FeatureOverviewFileNode;
            var attributeField = dataContext.Row["Attributes"];
            // Lookups are fetched for this row's own table and column and ordered by Order, so
            // First takes the lowest-ordered one, and LINQ First throws if none exist.
            var attributeValueLookups = DependencyManager.Find<CellValueLookupConfig>().GetAttributeValueLookups(attributeField.Column.Table.TableName, attributeField.Column.ColumnName).OrderBy(x => x.Order);
            var viewModel = new AttributeDataGridCECViewModel(attributeField, attributeValueLookups.First());
            // Writing the value back through the node's Attributes setter on Closed raises
            // property-changed so the bound text box refreshes.
            DependencyManager.Find<DataGridCellEditingControlManager>().ShowAttributeCEC(AttributeTextBox, viewModel).Closed += (o, e2) =>
            {
                dataContext.Attributes = viewModel.Value.SafeToString();
            };
        }       
    }    
}
