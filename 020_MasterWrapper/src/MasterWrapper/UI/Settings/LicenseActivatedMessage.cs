namespace MasterWrapper.UI.Settings;

/// <summary>
/// Sent after a licence was activated, so views showing the edition refresh.
/// </summary>
internal class LicenseActivatedMessage
{
}
