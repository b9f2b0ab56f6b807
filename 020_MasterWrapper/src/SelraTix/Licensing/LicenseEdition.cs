using System.Runtime.Serialization;

namespace SelraTix.Licensing;

/// <summary>
/// The EnumMember values are the short codes used when an edition is serialized.
/// </summary>
public enum LicenseEdition
{
    [EnumMember(Value = "T")]
    Trial,

    [EnumMember(Value = "P")]
    Pro,

    [EnumMember(Value = "SP")]
    SP,

    // No edition: the 020 app's offline check asks for activation (TelemetryOfflineNotificationProvider).
    Null
}
