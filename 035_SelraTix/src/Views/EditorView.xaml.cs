/*
 * Hosts the editor view and, when it is constructed, takes the EditorViewModel resolved through
 * DependencyManager as its data context.
 */
using System.Windows.Controls;

using SelraTix.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views
{
    /// <summary>
    /// EditorView.xaml 的交互逻辑
    /// </summary>
    public partial class EditorView : UserControl
    {
        public EditorView()
        {
            InitializeComponent();

            this.DataContext = DependencyManager.Find<EditorViewModel>();            
        }
    }
}
