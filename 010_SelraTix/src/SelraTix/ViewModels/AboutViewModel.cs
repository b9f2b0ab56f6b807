/*
 * Backs an About window with an AboutModel built from the product and version strings, plus a
 * command that creates a LoginWindow for a new LoginViewModel and shows it modally.
 */
using SelraTix.Presentation;
using BriroVex.Models;
using BriroVex.ViewModels;
using BriroVex.Views;
using System.ComponentModel;
using System.Windows.Input;

namespace SelraTix.ViewModels
{
    public class AboutViewModel : WindowViewModel, INotifyDataErrorInfo
    {
        public AboutViewModel(string product, string version)
            : base()
        {
            ShowLicenseKeyWindowCommand = new CommandDelegate(ShowLicenseKeyWindow);

            Model = new AboutModel(product, version);
        }
        public ICommand ShowLicenseKeyWindowCommand { get; private set; }

        private void ShowLicenseKeyWindow()
        {
            LoginViewModel vm = new LoginViewModel();
            WindowManager.CreateWindow<LoginWindow>(vm, true);
            vm.ShowModalWindow();
            // Raised after ShowModalWindow so bindings on Model reread it, even though the
            // get-only Model still refers to the same object.
            OnPropertyChanged("Model");
        }

        public AboutModel Model { get; }
    }
}
