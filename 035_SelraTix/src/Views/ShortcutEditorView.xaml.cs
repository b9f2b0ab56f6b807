using System.Windows.Controls;
using SelraTix.Commons;
using SelraTix.ViewModels;
using SelraTix.UI.Shortcuts;

namespace SelraTix.Views
{
    /// <summary>
    ///     Interaction logic for ShortcutEditorView.xaml
    /// </summary>
    public partial class ShortcutEditorView : UserControl
    {
        #region Initialization

        /// <summary>
        ///     Initializes a new instance of the <see cref="ShortcutEditorView" /> class.
        /// </summary>
        public ShortcutEditorView()
        {
            // Uses the shared ShortcutEditorViewModel from DependencyManager so shortcuts edited
            // here are those held by the package logic.
            InitializeComponent();
            DataContext = DependencyManager.Find<ShortcutEditorViewModel>();
        }
        #endregion
    }
}
