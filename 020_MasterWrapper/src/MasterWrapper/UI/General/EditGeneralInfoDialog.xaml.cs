using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.General;

public sealed partial class EditGeneralInfoDialog : Page
{
    public EditGeneralInfoDialog()
    {
        InitializeComponent();
    }

    internal GeneralInfo? ViewModel => DataContext as GeneralInfo;
}
