using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    /// <summary>
    /// An environment variable set by the package; MSI builds read how to set it from Msi.
    /// </summary>
    [ObjectMetadata("Environment variable definition.")]
    public class EnvVar : PackageObject
    {
        [Required]
        [PropertyMetadata("Environment variable name.")]
        public string? Name { get; set; }

        [PropertyMetadata("Environment variable value.")]
        public string? Value { get; set; }

        [Valid]
        [DefaultValue(typeof(MsiEnvVarConfig))]
        [DefaultValueMetadata(Description = "{\r\n" +
            "  \"type\": \"System\",\r\n" +
            "  \"onInstall\": \"CreateOrUpdate\",\r\n" +
            "  \"onUninstall\": \"Remove\",\r\n" +
            "  \"valueAction\": \"AppendEnd\"\r\n" +
            "}", AsJson = true)]
        [PropertyMetadata("MSI package-specific environment variable configuration.")]
        public MsiEnvVarConfig? Msi { get; set; }
    }
}
