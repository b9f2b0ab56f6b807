using System.Windows;
using System.Windows.Controls;

namespace MasterWrapper.UI.CustomScripts;

/// <summary>
/// Interaction logic for CustomScriptsListView.xaml
/// </summary>
public partial class CustomScriptsListView : UserControl
{
    public CustomScriptsListView()
    {
        InitializeComponent();
    }
}
