using CommunityToolkit.Mvvm.ComponentModel;

namespace MasterWrapper.UI.General;

/// <summary>
/// The package notes, edited as a copy.
/// </summary>
internal partial class EditNotesDialogViewModel : ObservableObject
{
    [ObservableProperty]
    private string? _notes;
}
