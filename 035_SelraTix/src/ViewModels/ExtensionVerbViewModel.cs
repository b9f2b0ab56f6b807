/*
 * Backs a dialog that edits one file-extension verb. The passed model is exposed as SelectedModel,
 * and the verb choices come from a fixed list. The caller reads Confirmed after the window closes
 * to tell OK from Cancel.
 */
using SelraTix.Models;
using SelraTix.Presentation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SelraTix.UI.FileExtensions;

namespace SelraTix.ViewModels
{
    class ExtensionVerbViewModel : WindowViewModel
    {
        public static readonly ReadOnlyCollection<string> availableVerbs = new ReadOnlyCollection<string>(new List<string>{"Edit", "Open", "Print", "PrintTo", "Read"});

        public ExtensionVerbViewModel(ExtensionVerbEditWindowModel verb)
        {
            SelectedModel = verb;
            // Confirmed is set before closing so it is already true when code waiting on the close
            // reads it; Cancel leaves it false.
            ConfirmCommand = new CommandDelegate(() =>
            {
                Confirmed = true;
                CloseWindow();
            });
            CancelCommand = new CommandDelegate(Cancel);
        }

        public ICommand ConfirmCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public ExtensionVerbEditWindowModel SelectedModel { get; set; }

        public bool Confirmed { get; private set; }

        private void Cancel()
        {
            CloseWindow();
        }

        public IList<string> AvailableVerbs
        {
            get
            {
                return availableVerbs;
            }
        }
    }
}
