/*
 * Serves as the base class for suite events. The constructor sets the event name and app, derives
 * the version from the entry assembly, and copies four license fields into telemetry properties.
 * The license is read through dynamic binding, so any object exposing Company, Email, Edition and
 * Type fits. A null license, or a null member, leaves the matching property null.
 */
using SelraTix.Telemetry;
using System;
using System.Reflection;

namespace SelraTix.Suite.Telemetry
{
    public class SelraTixSuiteEvent : TelemetryEvent
    {
        public string Company { get { return this.EventTelemetry.Properties["Company"]; } set { this.EventTelemetry.Properties["Company"] = value; } }
        /// <summary>
        /// The license property keys contain spaces and differ from the C# property names, so
        /// changing a key changes what is reported.
        /// </summary>
        public string LicenseEmail { get { return this.EventTelemetry.Properties["License Email"]; } set { this.EventTelemetry.Properties["License Email"] = value; } }
        public string LicenseEdition { get { return this.EventTelemetry.Properties["License Edition"]; } set { this.EventTelemetry.Properties["License Edition"] = value; } }
        public string LicenseType { get { return this.EventTelemetry.Properties["License Type"]; } set { this.EventTelemetry.Properties["License Type"] = value; } }

        public SelraTixSuiteEvent(string eventName, string appName, dynamic license) : base()
        {
            base.Name = eventName;
            base.App = appName;
            base.Version = GetVersion();
            this.Company = license?.Company?.ToString();
            this.LicenseEmail = license?.Email?.ToString();
            this.LicenseEdition = license?.Edition?.ToString();
            this.LicenseType = license?.Type?.ToString();
        }

        private static string GetVersion()
        {
            var version = Assembly.GetEntryAssembly().GetName().Version;
            return $"{version.Major}.{version.Minor}.{version.Build}";
        }
    }
}
