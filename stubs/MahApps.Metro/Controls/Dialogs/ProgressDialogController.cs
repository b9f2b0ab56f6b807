// Stand-in for MahApps.Metro's ProgressDialogController (the package is not served here). No
// progress dialog is drawn: the controller keeps the message and progress the caller sets and
// closes when asked. With no Cancel button to press, Canceled is never raised here.
using System;
using System.Threading.Tasks;

namespace MahApps.Metro.Controls.Dialogs
{
    public class ProgressDialogController
    {
        private string _message;
        private double _progress;
        private bool _isIndeterminate;
        private bool _isOpen;

        internal ProgressDialogController(string message)
        {
            _message = message;
            _isOpen = true;
        }

        public event EventHandler Canceled;

        public void SetMessage(string message)
        {
            _message = message;
        }

        public void SetProgress(double value)
        {
            _isIndeterminate = false;
            _progress = value;
        }

        public void SetIndeterminate()
        {
            _isIndeterminate = true;
        }

        public Task CloseAsync()
        {
            if (!_isOpen)
            {
                throw new InvalidOperationException("Dialog isn't open to close.");
            }

            _isOpen = false;
            return Task.CompletedTask;
        }
    }
}
