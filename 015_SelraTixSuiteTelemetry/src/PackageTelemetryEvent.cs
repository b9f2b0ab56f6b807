/*
 * Describes an installer package event whose fixed name is "Installer_Telemetry". Every string
 * property stores its value in the event's telemetry properties under a key equal to the property
 * name. CalculateFileHash produces the value meant for FileHash. Because the class implements
 * IPackageTelemetryEvent, the suite TelemetryProvider drops these events unless
 * PackageTelemetryEnabled is true.
 */
using SelraTix.Telemetry;
using System;
using System.IO;
using System.Security.Cryptography;

namespace SelraTix.Suite.Telemetry
{
    public class PackageTelemetryEvent : TelemetryEvent, IPackageTelemetryEvent
    {
        public string FileName { get { return this.EventTelemetry.Properties["FileName"]; } set { this.EventTelemetry.Properties["FileName"] = value; } }
        public string PackageName { get { return this.EventTelemetry.Properties["PackageName"]; } set { this.EventTelemetry.Properties["PackageName"] = value; } }
        public string PackageVersion { get { return this.EventTelemetry.Properties["PackageVersion"]; } set { this.EventTelemetry.Properties["PackageVersion"] = value; } }
        public string PackageVendor { get { return this.EventTelemetry.Properties["PackageVendor"]; } set { this.EventTelemetry.Properties["PackageVendor"] = value; } }
        public string Architecture { get { return this.EventTelemetry.Properties["Architecture"]; } set { this.EventTelemetry.Properties["Architecture"] = value; } }
        public string FileHash { get { return this.EventTelemetry.Properties["FileHash"]; } set { this.EventTelemetry.Properties["FileHash"] = value; } }
        public string Tool { get { return this.EventTelemetry.Properties["Tool"]; } set { this.EventTelemetry.Properties["Tool"] = value; } }
        public string ProductCode { get { return this.EventTelemetry.Properties["ProductCode"]; } set { this.EventTelemetry.Properties["ProductCode"] = value; } }
        public string UpgradeCode { get { return this.EventTelemetry.Properties["UpgradeCode"]; } set { this.EventTelemetry.Properties["UpgradeCode"] = value; } }

        public PackageTelemetryEvent()
        {
            this.Name = "Installer_Telemetry";
        }

        /// <summary>
        /// Hashes the whole file with SHA-256 and returns 64 lowercase hex characters. BitConverter
        /// gives the form "AB-01-..."; removing the dashes and lowercasing turns bytes 0xAB, 0x01
        /// into "ab01". A missing file makes File.OpenRead throw. Both using blocks release the
        /// stream and the hasher.
        /// </summary>
        public static string CalculateFileHash(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            using (var sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
        }
    }
}
