using MahApps.Metro.Controls;

namespace SelraTix.Views
{
    /// <summary>
    /// The licence window: e-mail and key of a licence to activate (LoginWindowViewModel).
    /// </summary>
    public partial class LoginWindow : MetroWindow
    {
        public LoginWindow()
        {
            InitializeComponent();
        }
    }
}
