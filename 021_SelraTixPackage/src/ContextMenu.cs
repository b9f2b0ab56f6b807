using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    /// <summary>
    /// A File Explorer context menu entry that starts an executable of the package.
    /// </summary>
    [ObjectMetadata("File Explorer context menu entry.")]
    public class ContextMenu : PackageObject
    {
        [Required]
        [PropertyMetadata("Text of the menu entry.")]
        public string? Name { get; set; }

        [Required]
        [PropertyMetadata("Files the entry is shown for: \"*\" (any file type), \"Directory\", \"Directory\\Background\" or a file extension.")]
        public ContextMenuType? FileType { get; set; }

        [Required]
        [ValidPathInPackage]
        [PropertyMetadata("Executable in the package started by the entry.")]
        public string? Executable { get; set; }

        [PropertyMetadata("Arguments passed to the executable.")]
        public string? Arguments { get; set; }

        [PropertyMetadata("Icon of the menu entry.")]
        public string? Icon { get; set; }

        [PropertyMetadata("Condition for showing the entry.")]
        public string? Condition { get; set; }
    }
}
