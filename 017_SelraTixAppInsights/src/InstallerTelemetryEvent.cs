/*
 * Describes an installer package as a telemetry event named Installer_Telemetry, keeping every
 * field as a string in the base class's EventTelemetry property bag. It also offers a helper that
 * fingerprints a file for the FileHash field. Callers set the properties they have and then pass
 * the event to a telemetry provider.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace SelraTix.AppInsights
{
    public class InstallerTelemetryEvent : TelemetryEvent
    {
        public InstallerTelemetryEvent()
        {
            Name = "Installer_Telemetry";
        }

        #region Custom Properties

        /// <summary>
        /// Each property reads and writes its own key in Properties. A getter indexes the bag
        /// directly, so a key is only present after its setter has run.
        /// </summary>
        public string FileName
        {
            get { return EventTelemetry.Properties["FileName"]; }
            set { EventTelemetry.Properties["FileName"] = value; }
        }
        public string PackageName
        {
            get { return EventTelemetry.Properties["PackageName"]; }
            set { EventTelemetry.Properties["PackageName"] = value; }
        }
        public string PackageVersion
        {
            get { return EventTelemetry.Properties["PackageVersion"]; }
            set { EventTelemetry.Properties["PackageVersion"] = value; }
        }
        public string PackageVendor
        {
            get { return EventTelemetry.Properties["PackageVendor"]; }
            set { EventTelemetry.Properties["PackageVendor"] = value; }
        }
        public string Architecture
        {
            get { return EventTelemetry.Properties["Architecture"]; }
            set { EventTelemetry.Properties["Architecture"] = value; }
        }
        public string FileHash
        {
            get { return EventTelemetry.Properties["FileHash"]; }
            set { EventTelemetry.Properties["FileHash"] = value; }
        }
        public string Tool
        {
            get { return EventTelemetry.Properties["Tool"]; }
            set { EventTelemetry.Properties["Tool"] = value; }
        }
        public string ProductCode
        {
            get { return EventTelemetry.Properties["ProductCode"]; }
            set { EventTelemetry.Properties["ProductCode"] = value; }
        }
        public string UpgradeCode
        {
            get { return EventTelemetry.Properties["UpgradeCode"]; }
            set { EventTelemetry.Properties["UpgradeCode"] = value; }
        }

        #endregion

        /// <summary>
        /// Returns the SHA-256 of the file's contents as 64 lowercase hex characters. File.OpenRead
        /// throws if the path is missing or unreadable, and the stream is closed either way.
        /// </summary>
        public static string CalculateFileHash(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                using var sha256 = SHA256.Create();
                // BitConverter yields pairs such as "AB-01"; removing the dashes and lowercasing
                // turns that into "ab01".
                return BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-","").ToLower();
            }
        }
    }
}
