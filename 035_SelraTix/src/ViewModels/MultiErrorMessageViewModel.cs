/*
 * Backs a dialog that shows a title, a column header and a list of error strings. Its only command
 * closes the window.
 */
using SelraTix.Presentation;
using System.Collections.Generic;
using System.Windows.Input;

namespace SelraTix.ViewModels
{
    public class MultiErrorMessageViewModel : WindowViewModel
    {
        private string title;
        private string columnHeader;
        private IEnumerable<string> errors;

        public MultiErrorMessageViewModel()
        {
            // Confirming only closes the window, and the dialog returns no result.
            ConfirmCommand = new CommandDelegate(CloseWindow);
        }

        public ICommand ConfirmCommand { get; private set; }

        public string Title 
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public string ColumnHeader
        {
            get => columnHeader;
            set => SetProperty(ref columnHeader, value);
        }

        /// <summary>
        /// The view shows this sequence as it is given, so it should be complete before it is
        /// assigned.
        /// </summary>
        public IEnumerable<string> Errors
        {
            get => errors;
            set => SetProperty(ref errors, value);
        }

    }
}
