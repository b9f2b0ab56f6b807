using System.Windows.Controls;
using SelraTix.Commons;
using SelraTix.ViewModels;
using SelraTix.UI.ServiceControl;

namespace SelraTix.Views
{
    /// <summary>
    ///     Interaction logic for ServiceControlEditorView.xaml
    /// </summary>
    public partial class ServiceControlEditorView : UserControl
    {
        #region Initialization

        /// <summary>
        ///     Initializes a new instance of the <see cref="ServiceControlEditorView" /> class.
        /// </summary>
        public ServiceControlEditorView()
        {
            InitializeComponent();
            DataContext = DependencyManager.Find<ServiceControlEditorViewModel>();
        }

        /// <summary>
        ///     Shortcut to the view model
        /// </summary>
        public ServiceControlEditorViewModel ViewModel => (ServiceControlEditorViewModel) DataContext;

        #endregion
    }
}
