using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.General;

public sealed partial class EditInformationUrlDialog : UserControl
{
    public EditInformationUrlDialog()
    {
        InitializeComponent();
    }

    internal EditInformationUrlDialogViewModel? ViewModel => DataContext as EditInformationUrlDialogViewModel;
}
