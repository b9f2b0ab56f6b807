/*
 * Code-behind for the pre-installation view. Its constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace MasterWrapper.UI.PreInstallation;

/// <summary>
/// Interaction logic for PreInstallationView.xaml
/// </summary>
public partial class PreInstallationView : UserControl
{
    public PreInstallationView()
    {
        InitializeComponent();
    }

    private void CheckBox_Checked(object sender, RoutedEventArgs e)
    {

    }
}
