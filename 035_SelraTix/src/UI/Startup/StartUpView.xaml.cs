using System.Windows.Controls;

namespace SelraTix.UI.Startup
{
    /// <summary>
    /// Interaction logic for StartUpView.xaml
    /// </summary>
    public partial class StartUpView : UserControl
    {
        /// <summary>
        /// Startup view with no code-behind logic beyond loading its XAML.
        /// </summary>
        public StartUpView()
        {
            InitializeComponent();
        }
    }
}
