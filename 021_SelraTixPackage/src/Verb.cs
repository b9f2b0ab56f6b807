/*
 * A named verb with optional arguments. The name is required, and nothing else is validated here.
 */
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("Verb definition.")]
    public class Verb : PackageObject
    {
        [PropertyMetadata(Description = "Verb name.")]
        [Required]
        public string? Name { get; set; }

        [PropertyMetadata(Description = "Verb arguments.")]
        public string? Arguments { get; set; }
    }
}
