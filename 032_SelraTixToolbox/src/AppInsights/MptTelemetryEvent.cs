/*
 * Builds a telemetry event for the toolbox app, stamped with the app name, the entry assembly's
 * version and license details that fall back to community defaults. The license properties have no
 * fields of their own: they read and write entries in the underlying event's Properties
 * dictionary.
 */
using System;
using System.Reflection;

using SelraTix.Licensing;
using SelraTix.Telemetry;

namespace SelraTix.Toolbox.AppInsights {
    internal class MptTelemetryEvent : TelemetryEvent {
        public const string AppLaunchEvent = "Launch";
        public const string PMPCUploadEvent = "PMPC Upload";

        internal MptTelemetryEvent(License license, string name) {
            Name = name;
            App = "SelraTix Toolbox";
            Version = GetVersion();

            // A null license, or a null Company or Email on a present one, yields "Community";
            // LicenseType instead defaults to "Perpetual".
            Company = license?.Company ?? "Community";
            LicenseEmail = license?.Email ?? "Community";
            LicenseEdition = license?.Edition.ToString() ?? "Community";
            LicenseType = license?.Type.ToString() ?? "Perpetual";
        }

        public string Company {
            get => EventTelemetry.Properties["Company"];
            set => EventTelemetry.Properties["Company"] = value;
        }

        public string LicenseEmail {
            get => EventTelemetry.Properties["License Email"];
            set => EventTelemetry.Properties["License Email"] = value;
        }

        public string LicenseEdition {
            get => EventTelemetry.Properties["License Edition"];
            set => EventTelemetry.Properties["License Edition"] = value;
        }

        public string LicenseType {
            get => EventTelemetry.Properties["License Type"];
            set => EventTelemetry.Properties["License Type"] = value;
        }

        private static string GetVersion() {
            var version = Assembly.GetEntryAssembly().GetName().Version;
            return $"{version.Major}.{version.Minor}.{version.Build}";
        }
    }
}
