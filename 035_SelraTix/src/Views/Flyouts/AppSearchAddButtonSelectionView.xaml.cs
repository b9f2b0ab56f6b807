/*
 * Code-behind for a user control whose data context is the AppSearchEditorViewModel resolved
 * through DependencyManager once, when the control is constructed.
 */
using SelraTix.Commons;
using SelraTix.ViewModels;
using System.Windows.Controls;
using SelraTix.UI.AppSearch;

namespace SelraTix.Views.Flyouts
{
    /// <summary>
    /// Interaction logic for AppSearchAddButtonSelectionView.xaml
    /// </summary>
    public partial class AppSearchAddButtonSelectionView : UserControl
    {
        public AppSearchAddButtonSelectionView()
        {
            InitializeComponent();

            DataContext = DependencyManager.Find<AppSearchEditorViewModel>();
        }
    }
}
