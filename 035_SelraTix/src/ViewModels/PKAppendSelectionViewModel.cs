using System;
using System.Windows.Input;

using SelraTix.Models;
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    /// <summary>
    /// Asks which primary key column of a multi-column key gets the suffix that makes the keys of
    /// copied rows unique. The window creates it and closes through CloseAction.
    /// </summary>
    public class PKAppendSelectionViewModel : NotifyPropertyChangedSupport
    {
        public PKAppendSelectionViewModel()
        {
            Model = new PKAppendSelectionModel();
            ConfirmCommand = new CommandDelegate(Confirm, () => Model.SelectedValue != null);
            CancelCommand = new CommandDelegate(Cancel);
        }

        public PKAppendSelectionModel Model { get; }

        public Action CloseAction { get; set; }

        public ICommand ConfirmCommand { get; }

        public ICommand CancelCommand { get; }

        private void Confirm()
        {
            Model.Confirm = true;
            CloseAction?.Invoke();
        }

        private void Cancel()
        {
            Model.Confirm = false;
            CloseAction?.Invoke();
        }
    }
}
