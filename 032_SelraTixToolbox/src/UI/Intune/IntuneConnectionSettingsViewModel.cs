/*
 * Holds the Intune sign-in settings (application id, tenant id, and scopes as one ';'-joined
 * string) plus a UI flag, seeded from stored app settings with defaults as fallback. Edit shows a
 * copy of this model in a dialog. Only when the primary button is pressed are the values written
 * back, with empty fields replaced by defaults. The Intune section and the app settings are then
 * saved, and this instance is refreshed.
 */
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using SelraTix.Commons;
using SelraTix.Toolbox.Config;
using SelraTix.WinUI.Commons.Dialogs;

namespace SelraTix.Toolbox.UI.Intune;

internal partial class IntuneConnectionSettingsViewModel : ObservableObject
{
	[ObservableProperty]
	private string _applicationId;

	[ObservableProperty]
	private string _tenantId;

	[ObservableProperty]
	private string _scopes;

	[ObservableProperty]
	private bool _showSettingsOnAddTenant;

	private readonly MptAppSettings _mptAppSettings;
	private readonly IDialogManager _dialogManager;

	public IntuneConnectionSettingsViewModel(MptAppSettings mptAppSettings, IDialogManager dialogManager)
	{
		_mptAppSettings = mptAppSettings;
		_dialogManager = dialogManager;

		// A stored value wins, and null falls back to the default, so an unset client id shows
		// DefaultClientId.
		_applicationId = mptAppSettings.Intune.Auth.ClientId ?? _mptAppSettings.Intune.Auth.DefaultClientId;
		_tenantId = mptAppSettings.Intune.Auth.TenantId ?? _mptAppSettings.Intune.Auth.DefaultTenantId;
		// Scopes are shown joined with ';', so ["a","b"] becomes "a;b"; saving splits the string
		// back.
		_scopes = mptAppSettings.Intune.Auth.Scopes != null ? string.Join(";", mptAppSettings.Intune.Auth.Scopes) : string.Join(";", mptAppSettings.Intune.Auth.DefaultScopes);
		// An unset flag reads as false.
		_showSettingsOnAddTenant = _mptAppSettings.UI.ShowSettingsOnAddTenant.GetValueOrDefault();
	}

	/// <summary>
	/// Clone from serialize instance
	/// </summary>
	/// <param name="self">The serialize instance to clone.</param>
	private IntuneConnectionSettingsViewModel(IntuneConnectionSettingsViewModel self)
	{
		// The copy shares the same settings object and dialog manager and copies only the four
		// editable values, so dialog edits change the copy alone.
		_mptAppSettings = self._mptAppSettings;
		_dialogManager = self._dialogManager;

		_applicationId = self._applicationId;
		_tenantId = self._tenantId;
		_scopes = self._scopes;
		_showSettingsOnAddTenant = self._showSettingsOnAddTenant;
	}

	public string DefaultApplicationId => _mptAppSettings.Intune.Auth.DefaultClientId;
	public string DefaultTenantId => _mptAppSettings.Intune.Auth.DefaultTenantId;
	public string DefaultScopes => string.Join(";", _mptAppSettings.Intune.Auth.DefaultScopes);

	[RelayCommand]
	private async Task Edit()
	{
		// Because the dialog edits a copy, cancelling leaves this instance's values untouched.
		IntuneConnectionSettingsViewModel editedModel = new(this);

		await DoEditConnectionSettings(editedModel);
	}

	private async Task DoEditConnectionSettings(IntuneConnectionSettingsViewModel intuneConnectionSettings)
	{
		if (await _dialogManager.ShowDialogAsync(intuneConnectionSettings) == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary)
		{
			// An empty field is saved as the default, so a blank tenant box stores DefaultTenantId
			// rather than an empty string.
			string applicationId = intuneConnectionSettings.ApplicationId.IsNotEmpty() ? intuneConnectionSettings.ApplicationId : _mptAppSettings.Intune.Auth.DefaultClientId;
			string tenantId = intuneConnectionSettings.TenantId.IsNotEmpty() ? intuneConnectionSettings.TenantId : _mptAppSettings.Intune.Auth.DefaultTenantId;
			// The text is split on ';' without trimming, so "a; b" keeps the space before "b".
			string[] scopesStrings = intuneConnectionSettings.Scopes.IsNotEmpty() ? intuneConnectionSettings.Scopes.Split(';') : [.. _mptAppSettings.Intune.Auth.DefaultScopes];
			bool showSettingsOnAddTenant = intuneConnectionSettings.ShowSettingsOnAddTenant ? intuneConnectionSettings.ShowSettingsOnAddTenant : false;

			_mptAppSettings.Intune.Auth.ClientId = applicationId;
			_mptAppSettings.Intune.Auth.TenantId = tenantId;
			_mptAppSettings.Intune.Auth.Scopes = scopesStrings;

			_mptAppSettings.Intune.Save();

			// The Intune section is saved first, then the flag is set and the whole settings
			// object is saved.
			_mptAppSettings.UI.ShowSettingsOnAddTenant = showSettingsOnAddTenant;

			_mptAppSettings.Save();

			// These assignments raise change notifications, so bound UI shows the saved values,
			// including any defaults filled in.
			ApplicationId = applicationId;
			TenantId = tenantId;
			Scopes = string.Join(";", scopesStrings);
			ShowSettingsOnAddTenant = showSettingsOnAddTenant;
		}
	}
}
