using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using SelraTix.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views
{
    /// <summary>
    ///     Interaction logic for IniFileEditorView.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "RedundantExtendsListEntry")]
    public partial class IniFileEditorView : UserControl
    {
        #region Initialization

        /// <summary>
        ///     Initializes a new instance of the <see cref="IniFileEditorView" /> class.
        /// </summary>
        public IniFileEditorView()
        {
            InitializeComponent();
            // ViewModel below casts DataContext, so replacing DataContext with another type makes
            // that property throw.
            DataContext = DependencyManager.Find<IniFileEditorViewModel>();
        }

        /// <summary>
        ///     Shortcut to the view model
        /// </summary>
        public IniFileEditorViewModel ViewModel => (IniFileEditorViewModel) DataContext;

        #endregion
    }
}
