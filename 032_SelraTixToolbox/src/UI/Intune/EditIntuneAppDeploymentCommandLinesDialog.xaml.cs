/*
 * Code-behind that loads its XAML markup on construction and exposes its DataContext as a typed
 * view model.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.Intune;

public sealed partial class EditIntuneAppDeploymentCommandLinesDialog : UserControl
{

    public EditIntuneAppDeploymentCommandLinesDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Returns null whenever DataContext holds no IntuneAppDeploymentCommandLines.
    /// </summary>
    internal IntuneAppDeploymentCommandLines ViewModel => DataContext as IntuneAppDeploymentCommandLines;

}
