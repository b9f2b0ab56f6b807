/*
 * Code-behind for a page that builds its XAML content and, on the Escape command, asks the
 * injected navigation service to go back to the previous page.
 */
using System.Windows;
using System.Windows.Input;
using SelraTix.Intune;
using Microsoft.Win32;
using Wpf.Ui;
using Wpf.Ui.Controls;

namespace SelraTix.Toolbox.Views.Pages
{
    /// <summary>
    /// IntuneUploadPage class.
    /// </summary>
    public partial class IntuneUploadPage : System.Windows.Controls.Page
    {
        private readonly INavigationService _navigationService;

        public IntuneUploadPage(INavigationService navigationService)
        {
            this.InitializeComponent();
            // HandleEscape relies on this field being set here.
            this._navigationService = navigationService;
        }

        private void HandleEscape(object sender, ExecutedRoutedEventArgs e)
        {
            this._navigationService.GoBack();
        }
    }
}
