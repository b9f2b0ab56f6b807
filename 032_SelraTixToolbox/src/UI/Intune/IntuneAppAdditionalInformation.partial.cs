using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;

namespace SelraTix.Toolbox.UI.Intune;

internal partial class IntuneAppAdditionalInformation : ObservableValidatorExt
{
    private readonly IDialogManager _dialogManager;

    /// <summary>
    /// Text longer than 1024 characters is reported as a validation error. A null value passes this
    /// check, since StringLength only measures non-null strings.
    /// </summary>
    [ObservableProperty]
    [NotifyDataErrorInfo]
    [StringLength(1024, ErrorMessage = "The maximum length of the notes text is 1024 characters.")]
    public partial string Notes { get; set; }

    public IntuneAppAdditionalInformation(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
    }

    /// <summary>
    /// The clone shares the same dialog manager.
    /// </summary>
    private IntuneAppAdditionalInformation(IntuneAppAdditionalInformation self) // Creates a clone of the instance.
    {
        _dialogManager = self._dialogManager; 
        Notes = self.Notes;
    }

    [RelayCommand]
    private async Task Edit()
    {
        // We create a clone then open the dialog using it as its dependent source.
        // It allows the user to edit the clone and close the dialog without updating the original model.
        // We also validate the clone upon creation otherwise UI will not update.
        var editedModel = new IntuneAppAdditionalInformation(this);
        editedModel.Validate();
        var result = await _dialogManager.ShowDialogAsync(editedModel);

        // Only the primary button copies the edited notes back. Any other dialog result discards
        // the clone and leaves this instance unchanged.
        if (result == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
            Notes = editedModel.Notes;
    }
}
