/*
 * Holds the errors from a file import for a dialog and records whether the user chose to go on
 * with the build. Both commands close the window, and only the continue command sets the flag.
 */
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using System.Collections.Generic;
using System.Windows.Input;

namespace SelraTix.ViewModels
{
    public class FileImportErrorViewModel : WindowViewModel
    {
        public FileImportErrorViewModel(IEnumerable<FileImportError> errors)
        {
            this.Errors = errors;
            this.ContinueWithBuildCommand = new CommandDelegate(() =>
            {
                // The flag is set before the window closes, so the caller can read the choice
                // afterwards. Cancel leaves it false.
                ContinueWithBuild = true;
                CloseWindow();
            });

            this.CancelCommand = new CommandDelegate(CloseWindow);
        }
        public ICommand ContinueWithBuildCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public bool ContinueWithBuild { get; private set; }

        public IEnumerable<FileImportError> Errors { get; private set; }

        public override void ShowWindow()
        {
            // Non-modal display is refused here, so this dialog has to be opened some other way.
            throw new System.NotSupportedException("Only supports modal window");
        }
    }
}
