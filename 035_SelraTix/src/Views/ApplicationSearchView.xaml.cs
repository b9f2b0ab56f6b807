using System.Windows.Controls;
using SelraTix.Commons;
using SelraTix.ViewModels;
using SelraTix.UI.AppSearch;

namespace SelraTix.Views
{
    /// <summary>
    ///     Interaction logic for ApplicationSearchView.xaml
    /// </summary>
    public partial class ApplicationSearchView : UserControl
    {
        #region Initialization

        /// <summary>
        ///     Initializes a new instance of the <see cref="ApplicationSearchView" /> class.
        /// </summary>
        public ApplicationSearchView()
        {
            // DataContext comes from DependencyManager, so this screen and any other user of
            // AppSearchEditorViewModel edit the same search entries.
            InitializeComponent();
            DataContext = DependencyManager.Find<AppSearchEditorViewModel>();
        }

        #endregion
    }
}
