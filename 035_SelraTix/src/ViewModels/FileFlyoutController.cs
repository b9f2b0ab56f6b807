/*
 * Tracks whether a file flyout is open, with commands that set the flag to true or false.
 * IsFlyoutOpened raises change notification through SetProperty, so a bound view can open or close
 * the flyout.
 */
using SelraTix.Presentation;
using System.Windows;
using System.Windows.Input;

namespace SelraTix.ViewModels
{
    public class FileFlyoutController : NotifyPropertyChangedSupport
    {
        private bool isFlyoutOpened;

        public FileFlyoutController()
        {
            OpenFlyoutCommand = new CommandDelegate(OpenFlyout);
            CloseFlyoutCommand = new CommandDelegate(CloseFlyout);
        }

        private void OpenFlyout()
        {
            IsFlyoutOpened = true;
        }

        /// <summary>
        /// Public, so code outside the command can also close the flyout.
        /// </summary>
        public void CloseFlyout()
        {
            IsFlyoutOpened = false;
        }

        public bool IsFlyoutOpened
        {
            get { return isFlyoutOpened; }
            set { SetProperty(ref isFlyoutOpened, value, nameof (IsFlyoutOpened)); }
        }

        public ICommand OpenFlyoutCommand { get; private set; }

        public ICommand CloseFlyoutCommand { get; private set; }
    }
}
