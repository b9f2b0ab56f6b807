/*
 * Code-behind for a MetroWindow whose content is built from its XAML by InitializeComponent.
 */
using MahApps.Metro.Controls;
using System.Windows.Controls;

namespace SelraTix.Presentation.Views
{
    public partial class MultiErrorMessageWindow : MetroWindow
    {
        public MultiErrorMessageWindow()
        {
            InitializeComponent();
        }
    }
}
