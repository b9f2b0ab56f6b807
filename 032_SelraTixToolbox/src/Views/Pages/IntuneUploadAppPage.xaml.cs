/*
 * WPF page whose constructor only loads the controls declared in its XAML markup.
 */
using System.Windows.Controls;

namespace SelraTix.Toolbox.Views.Pages
{
    public partial class IntuneUploadAppPage : Page
    {
        public IntuneUploadAppPage()
        {
            InitializeComponent();
        }
    }
}
