/*
 * Describes a telemetry event named "BlueprintApply" that records which package was applied. Each
 * package attribute is stored as a string in the base event's property dictionary under a key
 * matching the property name, so setters write entries and getters read them back by that same
 * key.
 */
using SelraTix.Suite.Telemetry;

namespace MasterWrapper.UI.Blueprints;

internal class BlueprintApplyTelemetryEvent : SelraTixSuiteEvent, IPackageTelemetryEvent
{
    /// <summary>
    /// The event name is fixed here, and the app name and license go to the base event unchanged.
    /// </summary>
    public BlueprintApplyTelemetryEvent(string appName, object license) : base("BlueprintApply", appName, license)
    {
    }

    public string PackageName
    {
        get => EventTelemetry.Properties["PackageName"];
        set => EventTelemetry.Properties["PackageName"] = value;
    }

    public string PackageVersion
    {
        get => EventTelemetry.Properties["PackageVersion"];
        set => EventTelemetry.Properties["PackageVersion"] = value;
    }

    public string PackageVendor
    {
        get => EventTelemetry.Properties["PackageVendor"];
        set => EventTelemetry.Properties["PackageVendor"] = value;
    }

    public string Architecture
    {
        get => EventTelemetry.Properties["Architecture"];
        set => EventTelemetry.Properties["Architecture"] = value;
    }

    public string FileHash
    {
        get => EventTelemetry.Properties["FileHash"];
        set => EventTelemetry.Properties["FileHash"] = value;
    }
}
