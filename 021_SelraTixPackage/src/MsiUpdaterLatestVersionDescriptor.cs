/*
 * Tells the updater where to fetch latest-version data and how to pull values out of the response.
 * One HTTPS URL is fetched, and regex strings are applied to its body. Three of them are required,
 * for the version, the installer URL and the checksum, and one is optional, for a version URL.
 */
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata(Description = "Describes how to retrieve and parse information about the latest available version. Latest version information can only be retrieved via a GET API over HTTPS. The response format for this GET API is not strict and can be anything - JSON, XML, plain text, etc. Specifically tailored RegEx expressions are required, to extract data from the response.")]
    public class MsiUpdaterLatestVersionDescriptor : PackageObject
    {
        [Required]
        [PropertyMetadata(Description = "URL for the GET API that returns simple response (JSON, XML, plain text, etc.) from where to download and how to validate the latest version of the application. Must be an HTTPS URL.")]
        [ValidUrl]
        public string Url { get; set; }

        [PropertyMetadata(Description = "RegEx pattern to read the value of the latest version that will be compared with the currently installed version and displayed in the update notification.")]
        [Required]
        public string VersionMatcher { get; set; }

        /// <summary>
        /// The only matcher not marked Required. When it is null, the description says the version
        /// URL is read from the installed app instead.
        /// </summary>
        [PropertyMetadata(Description = @"RegEx pattern to read the value of the version URL (usually release notes) displayed in the update notification. By default, when provided, version URL is read from the already installed app. This property allows to override the default value with value from the API.")]
        public string VersionUrlMatcher { get; set; }

        [PropertyMetadata(Description = "RegEx pattern to read URL from which to download the latest installer file.")]
        [Required]
        public string InstallerUrlMatcher { get; set; }

        /// <summary>
        /// A SHA256 digest written in hex is 64 characters long. That is the text this pattern has
        /// to capture for the comparison with the downloaded file.
        /// </summary>
        [PropertyMetadata(Description = "RegEx pattern to read the SHA256 checksum that will be compared with the checksum of the downloaded file.")]
        [Required]
        public string CheckSumMatcher { get; set; }
    }
}
