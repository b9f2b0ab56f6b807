using System.Windows.Controls;
using SelraTix.Commons;
using SelraTix.ViewModels;

namespace SelraTix.Views
{
    /// <summary>
    ///     Interaction logic for ServiceEditorView.xaml
    /// </summary>
    public partial class ServiceEditorView : UserControl
    {
        #region Initialization

        /// <summary>
        ///     Initializes a new instance of the <see cref="ServiceEditorView" /> class.
        /// </summary>
        public ServiceEditorView()
        {
            InitializeComponent();
            DataContext = DependencyManager.Find<ServiceEditorViewModel>();
        }

        /// <summary>
        ///     Shortcut to the view model
        /// </summary>
        public ServiceEditorViewModel ViewModel => (ServiceEditorViewModel) DataContext;

        #endregion
    }
}
