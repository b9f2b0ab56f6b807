/*
 * Backs an about window with an AboutModel built from the product and version strings. It also
 * exposes a command that opens a LoginWindow modally and then raises a change notification for
 * Model, so bindings re-read it.
 */
using System.ComponentModel;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Commons.Utilities;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.Services;
using SelraTix.Views;

namespace SelraTix.ViewModels
{
    public class AboutViewModel : WindowViewModel, INotifyDataErrorInfo
    {
        public AboutViewModel(string product, string version)
        {
            ShowLicenseKeyWindowCommand = new CommandDelegate(ShowLicenseKeyWindow);
            Model = new AboutModel(product, version);
        }

        public ICommand ShowLicenseKeyWindowCommand { get; private set; }

        /// <summary>
        /// ShowModalWindow blocks until the window closes, so the Model notification is raised only
        /// after the user is done with it.
        /// </summary>
        private void ShowLicenseKeyWindow()
        {
            LoginWindowViewModel licenseKeyWindowViewModel = new LoginWindowViewModel();
            WindowManager.CreateWindow<LoginWindow>(licenseKeyWindowViewModel, true);
            licenseKeyWindowViewModel.ShowModalWindow();
            OnPropertyChanged(nameof (Model));
        }

        public AboutModel Model { get; }
    }
}
