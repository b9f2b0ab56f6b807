/*
 * Code-behind for a flyout whose data context is the ODBCDataSourceEditorViewModel resolved
 * through DependencyManager at construction, so the bindings inside it work against that view
 * model.
 */
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using System.Windows;
using System.Windows.Input;
using SelraTix.UI.ODBC;

namespace SelraTix.Views.Flyouts
{
    /// <summary>
    /// Interaction logic for ODBCDataSourceImportFlyout.xaml
    /// </summary>
    public partial class ODBCDataSourceImportFlyout : MahApps.Metro.Controls.Flyout
    {
        public ODBCDataSourceImportFlyout()
        {
            InitializeComponent();

            DataContext = DependencyManager.Find<ODBCDataSourceEditorViewModel>();
        }

        private void Flyout_ClosingFinished(object sender, RoutedEventArgs e)
        {
        }

        private void ComboBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }
    }
}
