/*
 * Holds an app's free-text notes and lets the user change them through a dialog. Edit builds a
 * copy with the copy constructor and shows that copy. The notes are copied back only when the
 * dialog closes with its primary button, so a cancelled edit leaves this instance and its bindings
 * untouched.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace SelraTix.Toolbox.UI.PMPC
{
    internal partial class PMPCAppAdditionalInformation : ObservableValidatorExt
    {
        private readonly IDialogManager _dialogManager;

        /// <summary>
        /// The 10000-character limit is checked only when validation runs; without
        /// NotifyDataErrorInfo, setting Notes does not validate it by itself.
        /// </summary>
        [ObservableProperty]
        [StringLength(10000, ErrorMessage = "The maximum length of the notes text is 10000 characters.")]
        private string _notes;

        [ObservableProperty]
        private bool _isEditable;
        
        /*
         *  Constructor
         */
        public PMPCAppAdditionalInformation(IDialogManager dialogManager)
        {
            _dialogManager = dialogManager;
            _isEditable = true;
        }

        public PMPCAppAdditionalInformation(PMPCAppAdditionalInformation self)
        {
            // Backing fields are assigned directly, so building the copy raises no change
            // notifications.
            _notes = self._notes;
            _dialogManager = self._dialogManager;
            _isEditable = self._isEditable;
        }

        /*
         *  Commands
         */
        [RelayCommand]
        private async Task Edit()
        {
            var editedModel = new PMPCAppAdditionalInformation(this);
            editedModel.Validate();

            var result = await _dialogManager.ShowDialogAsync(editedModel);

            if (result == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
            {
                this.Notes = editedModel.Notes;
            }
        }

        [RelayCommand(CanExecute = nameof(CanSave))]
        private void Save()
        {
        }

        private bool CanSave() => this.IsEditable;
    }
}
