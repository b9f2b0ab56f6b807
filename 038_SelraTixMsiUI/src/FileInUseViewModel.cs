/*
 * Holds a file name and two commands, retry and cancel, for a view to bind to; each setter passes
 * its value through the inherited SetProperty.
 */
using System.Windows.Input;

namespace SelraTix.Msi.UI
{
    public class FileInUseViewModel : ObservableObject
    {
        private string _fileName;

        private ICommand _retryCommand;

        /// <summary>
        /// The class never creates these commands itself, so they stay null until set from outside.
        /// </summary>
        public ICommand RetryCommand
        {
            get => _retryCommand;
            set => SetProperty(ref _retryCommand, value);
        }

        private ICommand _cancelCommand;

        public ICommand CancelCommand
        {
            get => _cancelCommand;
            set => SetProperty(ref _cancelCommand, value);
        }

        public string FileName
        {
            get => _fileName;
            set => SetProperty(ref _fileName, value);
        } 
    }
}
