using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Upgrade;

public sealed partial class RemoveExeUsingCommandLineView : UserControl
{
    public RemoveExeUsingCommandLineView()
    {
        InitializeComponent();
    }
}
