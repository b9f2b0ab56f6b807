/*
 * Backs a dialog that shows merge module errors under a title and records whether the user chose
 * to continue or cancel; each command stores its choice and then closes the window, so callers
 * read SelectedAction afterwards.
 */
using SelraTix.Database;
using SelraTix.Presentation;

using System.Collections.Generic;
using System.Windows.Input;

namespace SelraTix.ViewModels
{
    public class MergeModuleErrorMessageViewModel : WindowViewModel
    {
        private IEnumerable<MsmMergeError> errorList;
        /// <summary>
        /// Keeps the enum's default value if the window closes without either command running.
        /// </summary>
        private MsmErrorHandlingAction selectedAction;
        private string title;

        public MergeModuleErrorMessageViewModel()
        {
            AcceptCommand = new CommandDelegate(() =>
            {
                // Stored before CloseWindow so the choice is recorded by the time the window
                // closes.
                selectedAction = MsmErrorHandlingAction.Continue;
                CloseWindow();
            });

            CancelCommand = new CommandDelegate(() =>
            {
                selectedAction = MsmErrorHandlingAction.Cancel;
                CloseWindow();
            });
        }

        public ICommand AcceptCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Read-only here; only the two commands change it.
        /// </summary>
        public MsmErrorHandlingAction SelectedAction => selectedAction;

        public IEnumerable<MsmMergeError> ErrorList
        {
            get => errorList;
            // The property name is passed to SetProperty as a literal, so renaming the property
            // means updating this string too.
            set => SetProperty(ref errorList, value, "ErrorList");
        }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value, "Title");
        }
    }
}
