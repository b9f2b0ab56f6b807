using System.Collections.Generic;
using System.Text.Json.Serialization;
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    /// <summary>
    /// Settings shared by the common package and its MSI and MSIX sections; a section's value
    /// overrides the common one. The build directories are set by the builder, not read from the
    /// package file.
    /// </summary>
    public abstract class BasePackage : PackageObject
    {
        [PackageRequired]
        [PropertyMetadata("Package name.")]
        public string? PackageName { get; set; }

        [PackageRequired]
        [ValidPublisher]
        [PropertyMetadata("Package publisher.")]
        public string? Publisher { get; set; }

        [PackageRequired]
        [ValidVersion]
        [PropertyMetadata("Package version.")]
        public string? Version { get; set; }

        [ValidIconSource]
        [PropertyMetadata("Package icon. Supported icon sources include <code>.ico</code>, <code>.png</code>, <code>.exe</code>, and <code>.dll</code> files.")]
        public IconSource? Icon { get; set; }

        [ValidAbsolutePath]
        [PropertyMetadata("Installation directory.")]
        public string? InstallDir { get; set; }

        [ValidEnumStringRange]
        [PropertyMetadata("Package platform.")]
        public Platform? Platform { get; set; }

        [ValidEnumStringRange]
        [DefaultCompressionLevel]
        [PropertyMetadata("Package compression level.")]
        public CompressionLevel? CompressionLevel { get; set; }

        [PropertyMetadata("Directory where the built package is written.")]
        public string? OutputDirectory { get; set; }

        [DefaultValue(typeof(OutputFileNameProvider))]
        [DefaultValueMetadata("<code>$.packageName $.version</code> with the package type's extension.")]
        [PropertyMetadata("File name of the built package.")]
        public string? OutputFileName { get; set; }

        [JsonIgnore]
        [PropertyMetadata(Ignore = true)]
        public string? BuildDirectory { get; set; }

        [JsonIgnore]
        [PropertyMetadata(Ignore = true)]
        public string? TempDirectory { get; set; }

        [JsonIgnore]
        [PropertyMetadata(Ignore = true)]
        public string? StagingDirectory { get; set; }

        [Valid]
        [ValidAzureArtifactSigningSignature]
        [PropertyMetadata("Digital signature used to sign the package and its files.")]
        public DigitalSignature? DigitalSignature { get; set; }

        [Valid]
        [MsixDriversNotSupported]
        [MsixModificationsInWindowsOsSystemNotSupported]
        [MsixMSOfficeAddinsNotSupported]
        [PropertyMetadata("Files and folders included in the package.")]
        public IList<FileSystemEntry>? FileSystemEntries { get; set; }

        [Valid]
        [ValidRegistry]
        [MsixPrinterDriversNotSupported]
        [MsixMSOfficeAddinsNotSupported]
        [PropertyMetadata("Windows registry included in the package.")]
        public IList<Registry>? Registries { get; set; }

        [Valid]
        [AtLeastOneMsixShortcutRequired]
        [PropertyMetadata("Shortcuts (applications in MSIX).")]
        public IList<Shortcut>? Shortcuts { get; set; }

        [Valid]
        [PropertyMetadata("Web url shortcuts.")]
        public IList<UrlShortcut>? UrlShortcuts { get; set; }

        [Valid]
        [PropertyMetadata("Environment variables.")]
        public IList<EnvVar>? EnvironmentVariables { get; set; }

        [Valid]
        [PropertyMetadata("File type associations.")]
        public IList<FileAssociation>? FileAssociations { get; set; }

        [Valid]
        [ValidContextMenuRequirements]
        [PropertyMetadata("File Explorer context menu entries.")]
        public IList<ContextMenu>? ContextMenu { get; set; }

        [Valid]
        [PropertyMetadata("Windows services.")]
        public IList<Service>? Services { get; set; }

        [Valid]
        [PropertyMetadata("Applications started on login or after installation.")]
        public IList<Startup>? Startup { get; set; }

        [Valid]
        [PropertyMetadata("Windows Firewall exceptions.")]
        public IList<FirewallException>? FirewallExceptions { get; set; }
    }
}
