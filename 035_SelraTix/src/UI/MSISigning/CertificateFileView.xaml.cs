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
    }
}
