using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Upgrade;

public sealed partial class RemoveMsiUsingProductNameFiltersViewV3 : UserControl
{
    public RemoveMsiUsingProductNameFiltersViewV3()
    {
        InitializeComponent();
    }
}
