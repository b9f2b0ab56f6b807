/*
 * WinUI user control code-behind that builds its XAML, then takes its view model from a shared
 * locator.
 */
using global::MasterWrapper.UI.Services;

namespace MasterWrapper.UI.Blueprints
{
    /// <summary>
    /// BlueprintsView
    /// </summary>
    public sealed partial class BlueprintsView : global::Microsoft.UI.Xaml.Controls.UserControl
    {
        public BlueprintsView()
        {
            InitializeComponent();
            ViewModel = ViewModelLocator.BlueprintsWindow;
        }

        /// <summary>
        /// Get-only, so it is set once in the constructor, and it may be null.
        /// </summary>
        internal global::MasterWrapper.UI.Blueprints.BlueprintsWindowViewModel? ViewModel { get; }
    }
}
