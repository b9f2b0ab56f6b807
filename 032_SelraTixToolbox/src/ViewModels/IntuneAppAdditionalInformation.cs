/*
 * Holds free-text notes for an app and edits them through a dialog on a copy, so the stored text
 * changes only when the dialog is confirmed. Edit clones the current notes, shows the clone in a
 * content dialog, and copies the text back only on the primary result.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WPF.Commons.Validation;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Wpf.Ui;

namespace SelraTix.Toolbox.ViewModels;

internal partial class IntuneAppAdditionalInformation
    : ObservableValidatorExt
{
    private readonly IContentDialogService _contentDialogService;

    [ObservableProperty]
    [NotifyDataErrorInfo]
    [StringLength(1024, ErrorMessage = "The maximum length of the notes text is 1024 characters.")]
    private string _notes;

    public IntuneAppAdditionalInformation(
        IContentDialogService contentDialogService)
    {
        _contentDialogService = contentDialogService;
    }

    private IntuneAppAdditionalInformation(
            IntuneAppAdditionalInformation self,
            IContentDialogService contentDialogService)
        : this(contentDialogService)
    {
        // Writes the backing field rather than Notes, so building the copy raises no change
        // notification or validation.
        _notes = self._notes;
    }

    [RelayCommand]
    private async Task Edit()
    {
        var editedModel = new IntuneAppAdditionalInformation(
            self: this, _contentDialogService);
        editedModel.Validate();
        var dialogResult = await _contentDialogService.ShowEditContentDialogAsync(
            "Edit Notes", editedModel);
        if (dialogResult is Wpf.Ui.Controls.ContentDialogResult.Primary)
        {
            this.Notes = editedModel.Notes;
        }
    }
}
