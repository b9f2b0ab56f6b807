using System.Collections.Generic;
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    /// <summary>
    /// Associates a file type with an executable of the package.
    /// </summary>
    [ObjectMetadata("File type association definition.")]
    public class FileAssociation : PackageObject
    {
        [Required]
        [PropertyMetadata("File extension, for example, \"txt\".")]
        public string? FileType { get; set; }

        [Required]
        [ValidPathInPackage]
        [PropertyMetadata("Executable in the package that opens the file type.")]
        public string? Executable { get; set; }

        [DefaultValue(typeof(ProgIdProvider))]
        [PropertyMetadata("Programmatic identifier of the file type.")]
        public string? ProgId { get; set; }

        [ValidIconSource]
        [PropertyMetadata("Icon of the file type.")]
        public IconSource? Icon { get; set; }

        [Valid]
        [DefaultValue(typeof(VerbsDefaultValueProvider))]
        [DefaultValueMetadata("[\r\n  {\r\n    \"name\": \"Open\",\r\n    \"arguments\": \"\\\"%1\\\"\"\r\n  }\r\n]", true)]
        [PropertyMetadata("Verbs of the file type.")]
        public IList<Verb>? Verbs { get; set; }
    }
}
