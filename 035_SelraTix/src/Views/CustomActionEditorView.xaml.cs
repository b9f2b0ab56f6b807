using System.Windows.Controls;
using SelraTix.Commons;
using SelraTix.ViewModels;
using SelraTix.UI.CustomActions;

namespace SelraTix.Views
{
    /// <summary>
    ///     Interaction logic for CustomActionEditorView.xaml
    /// </summary>
    public partial class CustomActionEditorView : UserControl
    {
        #region Initialization

        /// <summary>
        ///     Initializes a new instance of the <see cref="CustomActionEditorView" /> class.
        /// </summary>
        public CustomActionEditorView()
        {
            // Uses the shared CustomActionsEditorViewModel from DependencyManager so the custom
            // actions edited here are the ones held by the package logic.
            InitializeComponent();
            DataContext = DependencyManager.Find<CustomActionsEditorViewModel>();
        }

        #endregion
    }
}
