using System.Text.Json.Serialization;
using SelraTix.Package.Metadata;
using SelraTix.Package.Serialization;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    /// <summary>
    /// A file or folder copied into the package: SourcePath on the build machine, TargetPath where
    /// it is installed.
    /// </summary>
    [ObjectMetadata("File or folder included in the package.")]
    public class FileSystemEntry : PackageObject
    {
        [Required]
        [ValidPathOnDisk]
        [ValidFileVersion(ErrorMessage = "File has no file version - \"{0}\".")]
        [ValidFileDigitalSignature(ErrorMessage = "File is not digitally signed - \"{0}\".")]
        [ValidMSIFileSize(ErrorMessage = "File is larger than 2 GB, which MSI packages do not support - \"{0}\".")]
        [JsonConverter(typeof(PathConverter))]
        [PropertyMetadata("Source path of the file or folder on disk.")]
        public string? SourcePath { get; set; }

        [Required]
        [ValidPath]
        [PropertyMetadata("Target path of the file or folder when installed.")]
        public string? TargetPath { get; set; }

        [JsonIgnore]
        [PropertyMetadata(Ignore = true)]
        public string? Feature { get; set; }
    }
}
