/*
 * A .url shortcut with a required name, checked by UniqueUrlShortcutName, and a required URL,
 * checked by ValidUrl. Its location is filled by ShortcutLocationProvider and checked by
 * ValidShortcutLocation, the same pair Shortcut uses.
 */
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("Web url shortcuts, a.k.a files with .url extension.")]
    public class UrlShortcut : PackageObject
    {
        [PropertyMetadata(Description = "Url shortcut name.")]
        [Required]
        [UniqueUrlShortcutName]
        public string? Name { get; set; }

        [PropertyMetadata(Description = "Url shortcut target.")]
        [Required]
        [ValidUrl]
        public string? Url { get; set; }

        [PropertyMetadata(Description = "Url shortcut location.")]
        [DefaultValue(typeof(ShortcutLocationProvider))]
        [ValidShortcutLocation]
        public string? Location { get; set; }
    }
}
