/*
 * Code-behind for a MahApps Metro window that only loads its XAML.
 */
using MahApps.Metro.Controls;

namespace MasterWrapper.UI.CustomScripts;

public partial class AddCustomScriptWindow : MetroWindow
{
    public AddCustomScriptWindow()
    {
        InitializeComponent();
    }

}
