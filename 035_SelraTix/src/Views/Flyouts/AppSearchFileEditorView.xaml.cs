/*
 * Code-behind for a XAML view that builds its visual tree and sets its DataContext to an
 * AppSearchEditorViewModel obtained from DependencyManager.
 */
using System.Diagnostics.CodeAnalysis;

using SelraTix.Commons;
using SelraTix.ViewModels;
using SelraTix.UI.AppSearch;

namespace SelraTix.Views.Flyouts
{
    /// <summary>
    /// Interaction logic for AppSearchFileEditorView.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "RedundantNameQualifier")]
    public partial class AppSearchFileEditorView
    {
        public AppSearchFileEditorView()
        {
            this.InitializeComponent();
            this.DataContext = DependencyManager.Find<AppSearchEditorViewModel>();
        }
    }
}
