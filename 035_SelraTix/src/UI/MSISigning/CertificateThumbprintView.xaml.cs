/*
 * Code-behind for a WPF user control defined in XAML; its constructor only loads that markup via
 * InitializeComponent.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.UI.MSISigning
{
    /// <summary>
    /// Interaction logic for CertificateThumbprintView.xaml
    /// </summary>
    public partial class CertificateThumbprintView : UserControl
    {
        public CertificateThumbprintView()
        {
            InitializeComponent();
        }
    }
}
