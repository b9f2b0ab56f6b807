/*
 * Holds the updater's log retention setting, a nullable day count that defaults to 30.
 */
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;

namespace SelraTix.Package
{
    [ObjectMetadata(Description = "Logging configuration.")]
    public class MsiUpdaterLogging : PackageObject
    {
        /// <summary>
        /// With the default of 30, a log file older than 30 days is past the threshold and, per the
        /// description, is removed the next time the updater service starts.
        /// </summary>
        [DefaultValue(30)]
        [PropertyMetadata(Description = "Number of days to retain scheduling, updater, and installer log files. Once this threshold is reached, log files are automatically cleaned up when the updater service starts. Value can be overridden when installing the package with the UPDATE_LOGGING_INSTALLER_LOGS_RETENTION_DAYS property.")]
        public int? InstallerLogsRetentionDays { get; set; }
    }
}
