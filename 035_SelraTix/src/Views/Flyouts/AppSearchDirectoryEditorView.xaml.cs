/*
 * Code-behind for a XAML view that builds its visual tree and binds it to an
 * AppSearchEditorViewModel resolved from DependencyManager, the same view model type the
 * application search flyout and file editor view use.
 */
using System.Diagnostics.CodeAnalysis;

using SelraTix.Commons;
using SelraTix.ViewModels;
using SelraTix.UI.AppSearch;

namespace SelraTix.Views.Flyouts
{
    /// <summary>
    /// Interaction logic for AppSearchDirectoryEditorView.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "RedundantNameQualifier")]
    public partial class AppSearchDirectoryEditorView
    {
        public AppSearchDirectoryEditorView()
        {
            this.InitializeComponent();
            this.DataContext = DependencyManager.Find<AppSearchEditorViewModel>();
        }
    }
}
