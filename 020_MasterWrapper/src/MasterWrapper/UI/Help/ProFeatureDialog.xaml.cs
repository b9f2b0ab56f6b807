using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Help;

public sealed partial class ProFeatureDialog : UserControl
{
    public ProFeatureDialog()
    {
        InitializeComponent();
    }

    internal ProFeatureDialogViewModel? ViewModel => DataContext as ProFeatureDialogViewModel;
}
