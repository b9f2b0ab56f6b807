/*
 * Configures the update service for an MSI package as a tree of nested settings objects. The
 * service identity fields sit at the top. Version lookup, scheduling and notifications are
 * required nested sections marked Valid, and logging falls back to a default object.
 * CurrentVersion is a plain string whose default comes from a provider type rather than a literal.
 */
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata(Description = "Configures automatic or on-demand update mechanism. Updater is registered as a system service and runs elevated, allowing non-elevated users to receive updates without needing to request elevation. Updates can be scheduled silently at specific intervals or when the application is launched. Updater requires a valid digital signature specified in the $.digitalSignature section and a GET API over HTTPS that provides information from where to download and how to validate latest version of the application.The update process will fail if digital signature on updater executable and installer file does not match.Install directory ($.installDir) must be set as sub-directory of the %ProgramFiles% or %ProgramFiles(x86)% directory to enable updater for MSI packages.")]
    public class MsiUpdater : PackageObject
    {
        /// <summary>
        /// Only the service name is Required. The display name and the description may be left
        /// null.
        /// </summary>
        [Required]
        [PropertyMetadata(Description = "Name of the service.")]
        public string ServiceName { get; set; }

        [PropertyMetadata(Description = "Display name of the service.")]
        public string ServiceDisplayName { get; set; }

        [PropertyMetadata(Description = "Description of the service.")]
        public string ServiceDescription { get; set; }

        [Required]
        [Valid]
        [PropertyMetadata(Description = "Describes retrieval and parsing of the latest available version metadata.")]
        public MsiUpdaterLatestVersionDescriptor LatestVersionDescriptor { get; set; }

        [Required]
        [Valid]
        [PropertyMetadata(Description = "Update scheduling configuration.")]
        public MsiUpdaterScheduling Scheduling { get; set; }

        [Required]
        [Valid]
        [PropertyMetadata(Description = "Update notification configuration.")]
        public MsiUpdaterNotifications Notifications { get; set; }

        /// <summary>
        /// The default is given as a type, and the metadata shows its JSON form, in which
        /// installerLogsRetentionDays is 30. That matches the default declared on
        /// MsiUpdaterLogging.
        /// </summary>
        [Valid]
        [DefaultValue(typeof(MsiUpdaterLogging))]
        [DefaultValueMetadata(Description = "{\r\n  \"installerLogsRetentionDays\": 30\r\n}", AsJson = true)]
        [PropertyMetadata(Description = "Logging configuration.")]
        public MsiUpdaterLogging Logging { get; set; }

        /// <summary>
        /// The default attribute names a provider type instead of a literal. The metadata says that
        /// default is the package's $.version, so unless overridden, the version compared is the
        /// version of the package being built.
        /// </summary>
        [DefaultValue(typeof(MsiUpdaterCurrentVersionProvider))]
        [DefaultValueMetadata(Description = "<code>$.version</code>")]
        [PropertyMetadata(Description = "Currently installed app version, compared against the latest available version.")]
        public string CurrentVersion { get; set; }
    }
}
