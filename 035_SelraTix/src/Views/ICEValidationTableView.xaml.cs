/*
 * Builds the ICE validation table view and takes its DataContext from DependencyManager.Find.
 */
using SelraTix.Commons;
using SelraTix.ViewModels;
using System.Windows.Controls;

namespace SelraTix.Views
{
    public partial class ICEValidationTableView : UserControl
    {
        public ICEValidationTableView()
        {
            InitializeComponent();

            DataContext = DependencyManager.Find<ICEValidationTableViewModel>();
        }
    }
}
