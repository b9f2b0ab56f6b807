using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Upgrade;

public sealed partial class RemoveMsiUsingProductNameFiltersViewV4 : UserControl
{
    public RemoveMsiUsingProductNameFiltersViewV4()
    {
        InitializeComponent();
    }
}
