/*
 * Code-behind for a WPF user control defined in XAML; the constructor only loads that markup.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.UI.MSISigning
{
    /// <summary>
    /// Interaction logic for TrustedSigningView.xaml
    /// </summary>
    public partial class TrustedSigningView : UserControl
    {
        public TrustedSigningView()
        {
            InitializeComponent();
        }
    }
}
