/*
 * Settings page code-behind that builds its XAML tree, then takes four view models from
 * ViewModelLocator.SettingsPage and exposes them as read-only properties.
 */
using SelraTix.Toolbox.UI.Intune;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace SelraTix.Toolbox.UI.Settings;

public sealed partial class SettingsPage : Page
{
    /// <summary>
    /// Get-only, so each view model is set once in the constructor and never swapped afterward.
    /// </summary>
    internal AboutAppViewModel AboutAppViewModel { get; }
    internal IntuneConnectionSettingsViewModel IntuneConnectionSettingsViewModel { get; }
    internal IntuneSharedDefaultValuesViewModel IntuneSharedDefaultValuesViewModel { get; }
    internal IntuneUploadSettingsViewModel IntuneUploadSettingsViewModel { get; }

    public SettingsPage()
    {
        InitializeComponent();
        // The instances come from the locator rather than being created here.
        this.AboutAppViewModel = ViewModelLocator.SettingsPage.AboutAppViewModel;
        this.IntuneConnectionSettingsViewModel = ViewModelLocator.SettingsPage.IntuneConnectionSettingsViewModel;
        this.IntuneSharedDefaultValuesViewModel = ViewModelLocator.SettingsPage.IntuneSharedDefaultValuesViewModel;
        this.IntuneUploadSettingsViewModel = ViewModelLocator.SettingsPage.IntuneUploadSettingsViewModel;
    }
}
