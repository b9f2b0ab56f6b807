/*
 * One registry value to write: a required key, an optional name, a type that DefaultRegistryType
 * fills when absent, and a value kept as raw .reg-format data.
 */
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("Windows registry included in the package." +
        "<ul><li>To create a registry with a default value, do not provide a name, " +
        "or set the name as null or an empty string.</li>" +
        "<li>Registry values for registry types other than strings follow the " +
        "same format as in the output of the .reg file. For example, if a decimal " +
        "<code>12345</code> DWORD value in a .reg file is " +
        "<code>dword:00003039</code>, in the package file it must be provided " +
        "as <code>00003039</code>.</li></ul>")]
    public class Registry : PackageObject
    {
        [PropertyMetadata(Description = "Registry key.")]
        [Required]
        [ValidRegistryKey]
        public string? Key { get; set; }

        [PropertyMetadata(Description = "Registry name. Use null or empty name " +
            "for default registry name.")]
        public string? Name { get; set; }

        /// <summary>
        /// ValidEnumStringRange limits this to the RegistryType values.
        /// </summary>
        [PropertyMetadata(Description = "Registry type.")]
        [ValidEnumStringRange]
        [DefaultRegistryType]
        public RegistryType? Type { get; set; }

        /// <summary>
        /// Typed as object in code but documented as a JSON string. For example, a DWORD of 255
        /// appears in a .reg file as dword:000000ff and is given here as 000000ff.
        /// </summary>
        [PropertyMetadata(Description = "Registry value as per .reg file value format.", JsonType = typeof(string))]
        public object? Value { get; set; }
    }
}
