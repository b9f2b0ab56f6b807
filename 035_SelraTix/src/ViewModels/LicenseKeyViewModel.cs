/*
 * Backs a dialog where a license key is entered. Confirming sets IsConfirmed before closing the
 * window, so a caller can tell a confirmation from a plain close.
 */
using SelraTix.Presentation;
using System.Windows.Input;

namespace SelraTix.ViewModels
{
    public class LicenseKeyViewModel : WindowViewModel
    {
        public LicenseKeyViewModel()
        {
            ConfirmCommand = new CommandDelegate(Confirm);
        }

        public void Confirm()
        {
            IsConfirmed = true;
            CloseWindow();
        }

        public ICommand ConfirmCommand { get; private set; }
        public string LicenseKey { get; set; }
        public bool IsConfirmed { get; private set; }
    }
}
