using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Upgrade;

public sealed partial class RemoveMsiUsingProductNameViewV3 : UserControl
{
    public RemoveMsiUsingProductNameViewV3()
    {
        InitializeComponent();
    }
}
