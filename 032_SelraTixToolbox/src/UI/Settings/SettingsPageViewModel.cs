/*
 * View model for the settings page that only gathers four section view models from its primary
 * constructor and exposes each through a read-only property for the page to bind to. It adds no
 * state or logic of its own.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SelraTix.Toolbox.UI.Settings
{
    internal class SettingsPageViewModel(AboutAppViewModel aboutAppViewModel,
        Intune.IntuneConnectionSettingsViewModel intuneConnectionSettingsViewModel,
        Intune.IntuneSharedDefaultValuesViewModel intuneSharedDefaultValuesViewModel,
        Intune.IntuneUploadSettingsViewModel intuneUploadSettingsViewModel)
        : ObservableObject, SelraTix.WinUI.Commons.Navigation.INavigableViewModel
    {
        internal AboutAppViewModel AboutAppViewModel { get; } = aboutAppViewModel;

        /// <summary>
        /// Each Intune section view model is captured once at construction and never replaced
        /// afterwards.
        /// </summary>
        internal Intune.IntuneConnectionSettingsViewModel IntuneConnectionSettingsViewModel { get; } = intuneConnectionSettingsViewModel;
        internal Intune.IntuneSharedDefaultValuesViewModel IntuneSharedDefaultValuesViewModel { get; } = intuneSharedDefaultValuesViewModel;
        internal Intune.IntuneUploadSettingsViewModel IntuneUploadSettingsViewModel { get; } = intuneUploadSettingsViewModel;
    }
}
