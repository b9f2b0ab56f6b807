using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.General;

public sealed partial class EditNotesDialog : UserControl
{
    public EditNotesDialog()
    {
        InitializeComponent();
    }

    internal EditNotesDialogViewModel? ViewModel => DataContext as EditNotesDialogViewModel;
}
