using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Upgrade;

public sealed partial class RemoveMsiUsingProductNameViewV4 : UserControl
{
    public RemoveMsiUsingProductNameViewV4()
    {
        InitializeComponent();
    }
}
