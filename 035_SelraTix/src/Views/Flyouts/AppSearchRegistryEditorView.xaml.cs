/*
 * Code-behind for a user control that loads its markup and takes its data context from
 * DependencyManager as an AppSearchEditorViewModel.
 */
using System.Windows.Controls;
using SelraTix.Commons;
using SelraTix.ViewModels;
using SelraTix.UI.AppSearch;

namespace SelraTix.Views.Flyouts
{
    public partial class AppSearchRegistryEditorView : UserControl
    {
        public AppSearchRegistryEditorView()
        {
            InitializeComponent();
            this.DataContext = DependencyManager.Find<AppSearchEditorViewModel>();
        }
    }
}
