/*
 * Search result panel that takes the SearchResultViewModel resolved through DependencyManager as
 * its data context when constructed.
 */
using System.Windows.Controls;

using SelraTix.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views.TableEditor
{
    /// <summary>
    /// SearchResultView.xaml 的交互逻辑
    /// </summary>
    public partial class SearchResultView : UserControl
    {
        public SearchResultView()
        {
            InitializeComponent();
            this.DataContext = DependencyManager.Find<SearchResultViewModel>();
        }
    }
}
