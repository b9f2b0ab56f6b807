using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Upgrade;

public sealed partial class RemoveMsiUsingProductCodeView : UserControl
{
    public RemoveMsiUsingProductCodeView()
    {
        InitializeComponent();
    }
}
