/*
 * Code-behind for a MetroWindow whose constructor only loads the content defined in its XAML.
 */
namespace SelraTix.Presentation.Views
{
    public partial class MultiErrorMessageWindow : MahApps.Metro.Controls.MetroWindow
    {
        public MultiErrorMessageWindow()
        {
            InitializeComponent();
        }
    }
}
