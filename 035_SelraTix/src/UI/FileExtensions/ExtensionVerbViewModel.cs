/*
 * Backs a dialog for editing one file-extension verb. It wraps a caller-supplied
 * ExtensionVerbEditWindowModel and offers a fixed list of verb names. Either command closes the
 * window, and Confirmed tells the caller afterwards which command was used.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SelraTix.Presentation;

namespace SelraTix.UI.FileExtensions {
    public class ExtensionVerbViewModel : WindowViewModel {
        /// <summary>
        /// Shared by every instance. The read-only wrapper lets AvailableVerbs be bound but not
        /// changed, because mutating calls on a ReadOnlyCollection throw NotSupportedException.
        /// </summary>
        private static readonly ReadOnlyCollection<string> AvailableVerbsCollection = new ReadOnlyCollection<string>(new Collection<string> {
                                                                                                                               "Edit",
                                                                                                                               "Open",
                                                                                                                               "Print",
                                                                                                                               "PrintTo",
                                                                                                                               "Read"
                                                                                                                           }
                                                                                                                          );

        /// <summary>
        /// SelectedModel refers to the caller's own object rather than a copy, so changes made
        /// through it are visible to the caller whichever command closes the window.
        /// </summary>
        public ExtensionVerbViewModel(ExtensionVerbEditWindowModel verb) {
            SelectedModel = verb;
            ConfirmCommand = new CommandDelegate(
                                                 () => {
                                                     // Set before closing, so the flag is already true
                                                     // when code that waits on the window reads it.
                                                     Confirmed = true;
                                                     CloseWindow();
                                                 }
                                                );
            CancelCommand = new CommandDelegate(Cancel);
        }

        public ICommand ConfirmCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ExtensionVerbEditWindowModel SelectedModel { get; set; }

        public bool Confirmed { get; private set; }

        public IList<string> AvailableVerbs {
            get { return AvailableVerbsCollection; }
        }

        /// <summary>
        /// Leaves Confirmed false, which is the only difference from the confirm path.
        /// </summary>
        private void Cancel() {
            CloseWindow();
        }
    }
}
