/*
 * Builds a telemetry event that records one package build and the license it ran under. The values
 * are stored in the base event's EventTelemetry.Properties dictionary. Each string property below
 * reads and writes the dictionary entry named after itself, so the constructor's assignments
 * become dictionary entries.
 */
using SelraTix.GalbeRio.Licensing;
using SelraTix.Package;
using SelraTix.Telemetry;
using System.Collections.Generic;

namespace SelraTix.GalbeRio.Exe
{
    /// <summary>
    /// TelemetryEvent For Galberio Build
    /// </summary>
    internal class GalbeRioBuildTelemetryEvent : TelemetryEvent
    {
        internal GalbeRioBuildTelemetryEvent(Package.Package package, License license)
        {
            Name = "Build";
            App = "SelraTix Dev";
            // The null-conditional chain leaves Version null when there is no entry assembly,
            // instead of throwing.
            Version = System.Reflection.Assembly.GetEntryAssembly()?.GetName()?.Version?.ToString();

            // A null OutputTypes list joins to an empty string. Two types join as "A, B", using
            // each value's ToString.
            PackageOutputTypes = string.Join(", ", package.OutputTypes ?? new List<OutputType>());

            PackageName = package.PackageName;
            PackagePublisher = package.Publisher;

            // Without a license, only LicenseType is set, to "Free". No organization or email
            // entry is written.
            if (license != null)
            {
                LicenseOrganization = license.Org;
                LicenseEmail = license.Email;
                LicenseType = license.TypeDisplay;
            }
            else LicenseType = "Free";
        }

        /// <summary>
        /// Getters index the dictionary directly by name, so they depend on the entry having been
        /// set.
        /// </summary>
        internal string PackageOutputTypes { get { return EventTelemetry.Properties[nameof(PackageOutputTypes)]; } set { EventTelemetry.Properties[nameof(PackageOutputTypes)] = value; } }
        internal string PackageName { get { return EventTelemetry.Properties[nameof(PackageName)]; } set { EventTelemetry.Properties[nameof(PackageName)] = value; } }
        internal string PackagePublisher { get { return EventTelemetry.Properties[nameof(PackagePublisher)]; } set { EventTelemetry.Properties[nameof(PackagePublisher)] = value; } }
        internal string LicenseOrganization { get { return EventTelemetry.Properties[nameof(LicenseOrganization)]; } set { EventTelemetry.Properties[nameof(LicenseOrganization)] = value; } }
        internal string LicenseEmail { get { return EventTelemetry.Properties[nameof(LicenseEmail)]; } set { EventTelemetry.Properties[nameof(LicenseEmail)] = value; } }
        internal string LicenseType { get { return EventTelemetry.Properties[nameof(LicenseType)]; } set { EventTelemetry.Properties[nameof(LicenseType)] = value; } }
    }
}
