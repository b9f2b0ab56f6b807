/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace MasterWrapper.UI.General;

public partial class ConfigView : UserControl
{
    public ConfigView()
    {
        InitializeComponent();
    }
}
