/*
 * Holds the open state of the registry editor flyout; RegistryEditorFlyout takes this object as
 * its DataContext. The two commands set IsFlyoutOpened, and SetProperty raises the change notice.
 */
using SelraTix.Presentation;
using System.Windows.Input;

namespace SelraTix.UI.Registry
{
    public class RegistryFlyoutController : NotifyPropertyChangedSupport
    {
        private bool isFlyoutOpened;

        public RegistryFlyoutController()
        {
            OpenFlyoutCommand = new CommandDelegate(OpenFlyout);
            CloseFlyoutCommand = new CommandDelegate(CloseFlyout);
        }

        private void OpenFlyout()
        {
            IsFlyoutOpened = true;
        }

        /// <summary>
        /// Public, unlike OpenFlyout, so callers can close the flyout directly as well as through
        /// CloseFlyoutCommand.
        /// </summary>
        public void CloseFlyout()
        {
            IsFlyoutOpened = false;
        }

        public bool IsFlyoutOpened
        {
            get { return isFlyoutOpened; }
            set { SetProperty(ref isFlyoutOpened, value); }
        }

        public ICommand OpenFlyoutCommand { get; private set; }

        public ICommand CloseFlyoutCommand { get; private set; }
    }
}
