using System.Windows.Controls;

namespace MasterWrapper.UI.PostInstallation;

/// <summary>
/// Provides an interface element where installer properties and actions are defined.
/// </summary>
public partial class PostInstallationView : UserControl
{
    /// <summary>
    /// Only loads the XAML markup. This class holds no logic of its own.
    /// </summary>
    public PostInstallationView()
    {
        InitializeComponent();
    }
}
