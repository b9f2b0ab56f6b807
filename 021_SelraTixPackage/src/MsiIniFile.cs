/*
 * Describes one INI file written by the MSI package. It names a target path, holds at least one
 * section of key-value entries, and can override entries of an INI file already listed among the
 * file system entries.
 */
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace SelraTix.Package
{
    [ObjectMetadata("MSI INI file included in the package. Creates new INI file or overrides existing INI file entries included in the $.fileSystemEntries section.")]
    public class MsiIniFile : PackageObject
    {
        [Required]
        [ValidPath]
        [PropertyMetadata(Description = "Target path of the INI file in the package.")]
        public string TargetPath { get; set; }

        /// <summary>
        /// Required and marked Valid, so each section is validated along with the file.
        /// </summary>
        [Valid]
        [Required(ErrorMessage = "At least one ini file section is required.")]
        [PropertyMetadata(Description = "INI file sections.")]
        public IList<MsiIniFileSection> Sections { get; set; }

        /// <summary>
        /// JsonIgnore keeps this out of JSON, so it cannot be set from the package file. Ignore
        /// also leaves it out of metadata.
        /// </summary>
        [PropertyMetadata(Ignore = true)]
        [JsonIgnore]
        public string Feature { get; set; }
    }
}
