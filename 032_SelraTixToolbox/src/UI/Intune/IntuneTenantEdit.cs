/*
 * View model for a dialog that adds or edits a tenant connection. It copies application id, tenant
 * id and scopes from account settings into generated observable properties for binding, shows
 * app-wide defaults beside them, and picks title and button text from whether the entry is new.
 */
using SelraTix.Intune.Config;
using SelraTix.Toolbox.Config;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SelraTix.Toolbox.UI.Intune;

internal partial class IntuneTenantEdit : ObservableObject
{
    private readonly MptAppSettings _mptAppSettings;
    private readonly string _title;
    private readonly string _primaryButtonText;

    [ObservableProperty]
    private string _applicationId;

    [ObservableProperty]
    private string _tenantId;

    [ObservableProperty]
    private string[] _scopes;

    public IntuneTenantEdit(MptAppSettings mptAppSettings, IntuneAccountSettings intuneAccountSettings, bool isNew = true)
    {
        _mptAppSettings = mptAppSettings;
        _applicationId = intuneAccountSettings.ApplicationId;
        _tenantId = intuneAccountSettings.TenantId;
        // The array reference is shared, not copied, so changing its elements also changes the
        // settings object.
        _scopes = intuneAccountSettings.Scopes;

        if (isNew)
        {
            _title = "Add Tenant";
            _primaryButtonText = "Add";
        }
        else
        {
            _title = "Edit Tenant Connection Settings";
            _primaryButtonText = "Save";
        }
    }

    /// <summary>
    /// Read from the app settings on every access, never cached.
    /// </summary>
    public string DefaultApplicationId => _mptAppSettings.Intune.Auth.DefaultClientId;
    public string DefaultTenantId => _mptAppSettings.Intune.Auth.DefaultTenantId;
    public string[] DefaultScopes => _mptAppSettings.Intune.Auth.DefaultScopes;
    public string Title => _title;
    public string PrimaryButtonText => _primaryButtonText;
}
