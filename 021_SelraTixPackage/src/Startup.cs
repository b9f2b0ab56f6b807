/*
 * A program to launch under a startup condition. The type and the executable are required and
 * validated; arguments and working directory are optional free strings.
 */
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("Defines application startup conditions.")]
    public class Startup : PackageObject
    {
        /// <summary>
        /// ValidEnumStringRange limits this to the StartupType values, OnLogin or AfterInstall.
        /// </summary>
        [PropertyMetadata("Startup type.")]
        [Required]
        [ValidEnumStringRange]
        public StartupType? Type { get; set; }

        [PropertyMetadata("Executable to invoke.")]
        [Required]
        [ValidPathInPackage]
        public string? Executable { get; set; }

        [PropertyMetadata("Arguments for the executable.")]
        public string? Arguments { get; set; }

        [PropertyMetadata("Working directory.")]
        public string? WorkingDirectory { get; set; }
    }
}
