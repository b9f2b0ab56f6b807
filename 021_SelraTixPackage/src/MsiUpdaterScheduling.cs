/*
 * Sets when the updater checks for updates: an enable switch and three nullable millisecond
 * timings with defaults.
 */
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata(Description = "Update scheduling configuration. Configures if/when to schedule silent automatic updates.")]
    public class MsiUpdaterScheduling : PackageObject
    {
        [Required]
        [PropertyMetadata(Description = "Indicates if scheduling is enabled. Value can be overridden when installing the package with the UPDATE_SCHEDULING_ENABLED property.")]
        public bool? Enabled { get; set; }

        /// <summary>
        /// The default 60000 ms is one minute after the service starts.
        /// </summary>
        [DefaultValue(60000)]
        [PropertyMetadata(Description = "Delay in milliseconds before the first update check is scheduled after the updater service starts. Value can be overridden when installing the package with the UPDATE_SCHEDULING_STARTUP_DELAY property.")]
        public int? InitialDelay { get; set; }

        /// <summary>
        /// The default 86400000 ms is 24 hours, which means one check per day. Being an int, each
        /// of these timings is capped at 2,147,483,647 ms, about 24.8 days.
        /// </summary>
        [DefaultValue(86400000)]
        [PropertyMetadata(Description = "Interval in milliseconds for how often to check for updates. Value can be overridden when installing the package with the UPDATE_SCHEDULING_INTERVAL property.")]
        public int? Interval { get; set; }

        /// <summary>
        /// The default 180000 ms is three minutes between retries after an attempt is blocked by
        /// the running app or another install.
        /// </summary>
        [DefaultValue(180000)]
        [PropertyMetadata(Description = "Interval in milliseconds until an update is retried after the previous attempt failed because the application being updated is running or another application is being installed. Value can be overridden when installing the package with the UPDATE_SCHEDULING_RETRY_INTERVAL property.")]
        public int? RetryInterval { get; set; }
    }
}
