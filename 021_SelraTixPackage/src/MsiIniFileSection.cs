/*
 * One named section of an INI file, holding at least one key-value entry.
 */
using SelraTix.Package.Validation;
using System.Collections.Generic;

namespace SelraTix.Package
{
    [Metadata.ObjectMetadata("MSI INI file section definition.")]
    public class MsiIniFileSection : PackageObject
    {
        [Required]
        [Metadata.PropertyMetadata(Description = "Section name in the INI file.")]
        public string Section { get; set; }

        /// <summary>
        /// Required with its own error message, so a section with no entries fails validation.
        /// </summary>
        [Valid]
        [Required(ErrorMessage = "At least one ini file key/value pair is required.")]
        [Metadata.PropertyMetadata(Description = "Key-value pairs in the INI file, within this section.")]
        public IList<MsiIniFileValue> Values { get; set; }
    }
}
