/*
 * Table reference tracking panel whose constructor loads the markup, then sets the
 * TableReferenceTrackingViewModel found through DependencyManager as its data context.
 */
using System.Windows.Controls;

using SelraTix.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views.TableEditor
{
    /// <summary>
    /// TableReferenceTrackingView.xaml 的交互逻辑
    /// </summary>
    public partial class TableReferenceTrackingView : UserControl
    {
        public TableReferenceTrackingView()
        {
            InitializeComponent();
            this.DataContext = DependencyManager.Find<TableReferenceTrackingViewModel>();
        }
    }
}
