/*
 * Backs the modal merge-conflict window: it holds the title and error list to show and records
 * which button was pressed. AcceptCommand and CancelCommand each set SelectedAction and then close
 * the window. The caller reads SelectedAction after the modal call returns to decide how the merge
 * continues.
 */
using SelraTix.Database;
using SelraTix.Presentation;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace SelraTix.UI.MergeModules
{
    public class MergeModuleErrorMessageViewModel : WindowViewModel
    {
        private IEnumerable<MsmMergeError> errorList;

        /// <summary>
        /// Read-only to callers; it keeps the enum's default value if the window closes without
        /// either command.
        /// </summary>
        private MsmErrorHandlingAction selectedAction;

        private String title;

        public MergeModuleErrorMessageViewModel()
        {
            AcceptCommand = new CommandDelegate(() =>
            {
                selectedAction = MsmErrorHandlingAction.Accept;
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

        public MsmErrorHandlingAction SelectedAction
        {
            get => selectedAction;
        }

        public IEnumerable<MsmMergeError> ErrorList
        {
            get => errorList;
            set => SetProperty(ref errorList, value);
        }

        public String Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }
    }
}
