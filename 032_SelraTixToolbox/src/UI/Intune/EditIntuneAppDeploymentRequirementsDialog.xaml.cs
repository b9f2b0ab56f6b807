/*
 * A dialog control that takes its view model from DataContext and, once the architecture combo box
 * has loaded, preselects the first architecture in that view model.
 */
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace SelraTix.Toolbox.UI.Intune;

public sealed partial class EditIntuneAppDeploymentRequirementsDialog : UserControl
{
    public EditIntuneAppDeploymentRequirementsDialog()
    {
        this.InitializeComponent();

        // Reading ViewModel is deferred to Loaded, after the constructor returns, since
        // DataContext is not yet set here.
        ArchitectureComboBox.Loaded += ArchitectureComboBox_Loaded;
    }

    /// <summary>
    /// Yields null when DataContext is unset or of another type.
    /// </summary>
    internal IntuneAppDeploymentRequirements? ViewModel => DataContext as IntuneAppDeploymentRequirements;

    private void ArchitectureComboBox_Loaded(object sender, RoutedEventArgs e)
    {
        // Expects DataContext to be set and Architectures to be non-empty by this point; otherwise
        // this line throws.
        ArchitectureComboBox.SelectedItem = ViewModel.Architectures.First();
    }
}
