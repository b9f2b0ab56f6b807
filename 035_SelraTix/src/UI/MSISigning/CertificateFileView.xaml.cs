using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.UI.MSISigning
{
    /// <summary>
    /// Interaction logic for CertificateFileView.xaml
    /// </summary>
    public partial class CertificateFileView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML layout before any named element is touched.
        /// </summary>
        public CertificateFileView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A PasswordBox's password cannot be bound: the typed password is handed to the view
        /// model as it changes.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is CertificateFileViewModel viewModel)
            {
                viewModel.Password = ((PasswordBox)sender).SecurePassword;
            }
        }
    }
}
