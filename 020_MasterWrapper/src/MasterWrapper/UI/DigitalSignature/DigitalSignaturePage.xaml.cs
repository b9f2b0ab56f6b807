using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.DigitalSignature;

public sealed partial class DigitalSignaturePage : Page
{
    public DigitalSignaturePage()
    {
        InitializeComponent();
        ViewModel = ViewModelLocator.DigitalSignature;
        DataContext = ViewModel;
    }

    internal DigitalSignaturePageViewModel ViewModel { get; }
}
