/*
 * Builds an INI-style text file from a package's updater settings and writes it to the given path.
 * The sections are App, LatestVersionDescriptor, Scheduling, Notifications and Logging, in that
 * order. Each key is preceded by a '#' line describing it. Most values come from package.Updater,
 * and a few App keys are fixed.
 */
using System.IO;
using System.Text;
using SelraTix.Commons;

namespace SelraTix.Package.Serialization
{
    public static class MsiUpdaterConfigSerializer
    {
        public static void Serialize(MsiPackage package, string path)
        {
            // Updater and its LatestVersionDescriptor, Scheduling, Notifications and Logging
            // objects are dereferenced without checks, so each must be non-null.
            var updater = package.Updater;

            var sb = new StringBuilder();

            sb.AppendLine("[App]");
            sb.AppendLine("# App ID. Default value is the same as service name. ID is used to build WCF connection URL for apps to communicate with scheduler and updater.");
            // The App Id is taken from the updater's service name, not from the package name.
            sb.AppendLine("Id=" + package.Updater.ServiceName);
            sb.AppendLine("# App name that is displayed in the update notification.");
            sb.AppendLine("Name=" + package.PackageName);
            sb.AppendLine("# App publisher that is displayed in the update notification.");
            sb.AppendLine("Publisher=" + package.Publisher);
            sb.AppendLine("# Link to the app publisher's website. If provided, the updater UI will display the publisher as a hyperlink.");
            // PublisherUrl, VersionUrl, TncUrl and Description are always written empty, whatever
            // the package holds, and Logo is always the fixed file name AppLogo.ico.
            sb.AppendLine("PublisherUrl=");
            sb.AppendLine("# Currently installed app version. Used to compare against latest available version.");
            sb.AppendLine("Version=" + package.Version);
            sb.AppendLine("# Link to the release notes. If provided, the updater UI will display the version as a hyperlink.");
            sb.AppendLine("VersionUrl=");
            sb.AppendLine("# Link to the Terms & Conditions. If provided, the updater UI will display T&C section.");
            sb.AppendLine("TncUrl=");
            sb.AppendLine("# App description. If provided, the updater UI will display description section.");
            sb.AppendLine("Description=");
            sb.AppendLine("# Path to .ico app logo that is displayed in the update notification.");
            sb.AppendLine("Logo=AppLogo.ico");
            // A blank line separates each section from the next.
            sb.AppendLine();

            sb.AppendLine("[LatestVersionDescriptor]");
            sb.AppendLine("# URL for the GET API that returns simple response (JSON, XML, plain text, etc.) from where to download and how to validate the latest version of the application.");
            sb.AppendLine("Url=" + updater.LatestVersionDescriptor.Url);
            sb.AppendLine("# RegEx pattern to read URL from which to download the latest installer file.");
            sb.AppendLine("InstallerUrlMatcher=" + updater.LatestVersionDescriptor.InstallerUrlMatcher);
            sb.AppendLine("# RegEx pattern to read the latest version that will be compared with the currently installed version.");
            sb.AppendLine("VersionMatcher=" + updater.LatestVersionDescriptor.VersionMatcher);
            // The VersionUrlMatcher key is left out entirely when it is empty, while the other
            // matcher keys are written even when their values are empty.
            if (updater.LatestVersionDescriptor.VersionUrlMatcher.IsNotEmpty())
            {
                sb.AppendLine("# RegEx pattern to read the value of the version URL (usually release notes) displayed in the update notification.");
                sb.AppendLine("VersionUrlMatcher=" + updater.LatestVersionDescriptor.VersionUrlMatcher);
            }

            sb.AppendLine("# RegEx pattern to read the SHA256 checksum that will be compared with the checksum of the downloaded file.");
            sb.AppendLine("CheckSumMatcher=" + updater.LatestVersionDescriptor.CheckSumMatcher);
            sb.AppendLine();

            sb.AppendLine("[Scheduling]");
            sb.AppendLine("# Enables or disables automatic update installation.");
            // bool.ToString gives "True" or "False", so it is lowercased to write "true" or
            // "false".
            sb.AppendLine("Enabled=" + updater.Scheduling.Enabled.ToString().ToLower());
            sb.AppendLine("# Delay in milliseconds before the first update check is scheduled after the updater service starts.");
            // The scheduling values are written as they are held, and the descriptive lines state
            // that they are milliseconds.
            sb.AppendLine($"InitialDelay={updater.Scheduling.InitialDelay}");
            sb.AppendLine("# Interval in milliseconds for how often to check for updates.");
            sb.AppendLine($"Interval={updater.Scheduling.Interval}");
            sb.AppendLine("# Interval in milliseconds until an update is retried after the previous attempt failed because the application being updated is running or another application is being installed.");
            sb.AppendLine($"RetryInterval={updater.Scheduling.RetryInterval}");
            sb.AppendLine();

            sb.AppendLine("[Notifications]");
            sb.AppendLine("# Enables or disables update notifications.");
            sb.AppendLine("Enabled=" + updater.Notifications.Enabled.ToString().ToLower());
            // The Triggers key is omitted when the list is empty, but the section's trailing blank
            // line is still written below.
            if (updater.Notifications.Triggers.IsNotEmpty())
            {
                sb.AppendLine("# Application process names that trigger an update notification upon application launch. Multiple values should be separated by a pipe (|) symbol.");
                // Example: the triggers ["app", "helper"] are written as "Triggers=app|helper".
                sb.AppendLine("Triggers=" + string.Join("|", updater.Notifications.Triggers));
            }

            sb.AppendLine();

            sb.AppendLine("[Logging]");
            sb.AppendLine("# Number of days to retain scheduling, updater, and installer log files.");
            // Logging is the last section, so no blank line follows it.
            sb.AppendLine($"InstallerLogsRetentionDays={updater.Logging.InstallerLogsRetentionDays}");

            // File.WriteAllText creates the file or overwrites it and writes UTF-8 without a
            // byte-order mark.
            File.WriteAllText(path, sb.ToString());
        }
    }
}
