/*
 * Windows service to install from the package. It holds the service's identity (name, display
 * name, description), its executable and arguments, the account and startup mode, dependency
 * names, and an MSI-only config block. Attributes enforce the required, length and character
 * rules. StartAccount and StartupType get defaults from dedicated attributes when left out. The
 * Msi block has a default whose JSON form is embedded in its metadata.
 */
using System.Collections.Generic;
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("Windows service application definition.")]
    public class Service : PackageObject
    {
        /// <summary>
        /// Max(256) caps the length. IllegalCharacters rejects any value containing a forward or
        /// back slash; for example "App/Svc" fails on "/".
        /// </summary>
        [PropertyMetadata("String that gives the service name to install. The string " +
            "has a maximum length of 256 characters. The service control manager " +
            "database preserves the case of the characters in the service name, " +
            "but comparisons of service names are case insensitive. " +
            "Forward-slash (/) and back-slash (\\) are invalid service name characters.")]
        [Required]
        [Max(256)]
        [IllegalCharacters(IllegalCharacters = new[] { "/", @"\" })]
        public string? Name { get; set; }

        /// <summary>
        /// Shares the 256 cap but has no character restrictions.
        /// </summary>
        [PropertyMetadata("String that user interface programs use to identify the " +
            "service. The string has a maximum length of 256 characters. " +
            "The service control manager preserves the case of the display name, " +
            "but display name comparisons are case insensitive.")]
        [Max(256)]
        public string? DisplayName { get; set; }

        /// <summary>
        /// Must be a path that ValidPathInPackage accepts.
        /// </summary>
        [PropertyMetadata("Executable path of the service within the package.")]
        [Required]
        [ValidPathInPackage]
        public string? Executable { get; set; }

        [PropertyMetadata("Command line arguments or properties required to run the service.")]
        public string? Arguments { get; set; }

        /// <summary>
        /// Checked by ValidServiceStartAccount and defaulted by DefaultServiceStartAccount. Because
        /// ServiceStartAccount has a public constructor, custom names such as .\UserName can be
        /// represented alongside the three built-ins.
        /// </summary>
        [PropertyMetadata("Name of the account under which the service is " +
            "logged on. A service account can be defined as one of the " +
            "following: \"LocalSystem\", \"LocalService\", \"NetworkService\" " +
            "or, for MSI packages only, any custom value." +
            "For MSIX packages custom service start account values are not allowed. " +
            "For MSI, if $.msi.serviceType=\"OwnProcess\" use an account name in the form: DomainName\\UserName. " +
            "If the account belongs to the built-in domain it is allowed to specify .\\UserName. " +
            "The \"LocalSystem\" account must be used if the " +
            "$.msi.serviceType=\"ShareProcess\" or " +
            "\"$.msi.interactive=true\".")]
        [ValidServiceStartAccount]
        [DefaultServiceStartAccount]
        public ServiceStartAccount? StartAccount { get; set; }

        /// <summary>
        /// ValidEnumStringRange limits this to the ServiceStartupType values;
        /// DefaultServiceStartupType supplies the value when absent.
        /// </summary>
        [PropertyMetadata("Specifies when to start the service.")]
        [ValidEnumStringRange]
        [DefaultServiceStartupType]
        public ServiceStartupType? StartupType { get; set; }

        [PropertyMetadata("Description for the service being configured.")]
        public string? Description { get; set; }

        /// <summary>
        /// Entries are free strings, and nothing here checks them against other services.
        /// </summary>
        [PropertyMetadata("List of service names or load ordering groups that the system must start " +
            "before this service.")]
        public IList<string>? Dependencies { get; set; }

        /// <summary>
        /// The DefaultValueMetadata string is the documented JSON form of the default config, and
        /// AsJson marks it for rendering as JSON.
        /// </summary>
        [PropertyMetadata("MSI package-specific Windows service application configuration.")]
        [Valid]
        [DefaultValue(typeof(MsiServiceConfig))]
        [DefaultValueMetadata(Description = "{\r\n" +
            "  \"loadOrderGroup\": null,\r\n" +
            "  \"errorControl\": \"Normal\",\r\n" +
            "  \"serviceType\": \"OwnProcess\",\r\n" +
            "  \"interactive\": false,\r\n" +
            "  \"description\": null\r\n" +
            "}", AsJson = true)]
        public MsiServiceConfig? Msi { get; set; }
    }
}
