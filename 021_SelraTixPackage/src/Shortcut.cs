/*
 * Shortcut definition, which becomes an application entry for MSIX. Only the target is required;
 * provider types fill the name, location and icon when they are left empty.
 */
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("Shortcut (application in MSIX) definition.")]
    public class Shortcut : PackageObject
    {
        /// <summary>
        /// Checked by ValidPath rather than the ValidPathInPackage that services use.
        /// </summary>
        [PropertyMetadata(Description = "Shortcut target.")]
        [Required]
        [ValidPath]
        public string? Target { get; set; }

        [PropertyMetadata(Description = "Shortcut name.")]
        [DefaultValue(typeof(ShortcutNameProvider))]
        public string? Name { get; set; }

        /// <summary>
        /// ShortcutLocationProvider supplies the default and ValidShortcutLocation checks the
        /// value. UrlShortcut uses the same pair.
        /// </summary>
        [PropertyMetadata(Description = "Shortcut location.")]
        [DefaultValue(typeof(ShortcutLocationProvider))]
        [ValidShortcutLocation]
        public string? Location { get; set; }

        [PropertyMetadata(Description = "Shortcut arguments.")]
        public string? Arguments { get; set; }

        [PropertyMetadata(Description = "Shortcut working directory.")]
        public string? WorkingDirectory { get; set; }

        [PropertyMetadata(Description = "Shortcut description.")]
        public string? Description { get; set; }

        /// <summary>
        /// Typed as IconSource rather than string, so a trailing ",index" travels with the path.
        /// ShortcutIconProvider fills it when absent and ValidIconSource checks it.
        /// </summary>
        [PropertyMetadata(Description = "Source path of an icon file used to provide the " +
            "icon for the shortcut. Supported icon sources include " +
            "<code>.ico</code>, <code>.png</code>, <code>.exe</code>, and <code>.dll</code> files. " +
            "To select a specific icon from an <code>.exe</code> or <code>.dll</code> file, " +
            "append the path with an <code>,index</code>. For example: " +
            "<code>\"icon\": \"C:\\\\MyPackage\\\\MyApp.exe,2\"</code>.")]
        [DefaultValue(typeof(ShortcutIconProvider))]
        [ValidIconSource]
        public IconSource? Icon { get; set; }
    }
}
