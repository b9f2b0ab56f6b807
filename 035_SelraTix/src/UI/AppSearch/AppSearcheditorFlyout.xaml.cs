/*
 * Code-behind for a MahApps.Metro flyout panel; construction loads its XAML-defined content and
 * nothing else happens here.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace SelraTix.UI.AppSearch
{
    /// <summary>
    /// Interaction logic for AppSearcheditorFlyout.xaml
    /// </summary>
    public partial class AppSearchEditorFlyout : MahApps.Metro.Controls.Flyout
    {
        public AppSearchEditorFlyout()
        {
            InitializeComponent ();
        }
    }
}
