using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Msix.Package
{
    /// <summary>
    /// Folder names, capability names and the formatting of names and ids into the forms the
    /// AppxManifest schema accepts.
    /// </summary>
    public static class MsixFormatHelpers
    {
        public const string AssetsDir = "Assets";
        public const string VFSDir = "VFS";

        public const string AllowElevationCapability = "allowElevation";
        public const string LocalSystemServicesCapability = "localSystemServices";
        public const string PackagedServicesCapability = "packagedServices";

        private const int MaxIdentityNameLength = 50;
        private const int MaxAsciiIdentifierLength = 64;

        /// <summary>
        /// Identity names hold letters, digits, '.' and '-' only, at most 50 of them; every other
        /// character is dropped, so "My App_1" becomes "MyApp1".
        /// </summary>
        public static string FormatIdentityName(string name)
        {
            var result = new string((name ?? string.Empty).Where(c => IsAsciiLetterOrDigit(c) || c == '.' || c == '-').ToArray());
            return result.Length > MaxIdentityNameLength ? result.Substring(0, MaxIdentityNameLength) : result;
        }

        /// <summary>
        /// An application id unique among the manifest's applications (compared ignoring case),
        /// see FormatAsciiIdentifier.
        /// </summary>
        public static string FormatApplicationId(Package manifest, string name)
        {
            var existing = (manifest.Applications ?? Enumerable.Empty<CT_ApplicationsApplication>()).Select(app => app.Id);
            return FormatUniqueAsciiIdentifier(name, existing);
        }

        /// <summary>
        /// A verb id unique among the given verbs (compared ignoring case), see
        /// FormatAsciiIdentifier.
        /// </summary>
        public static string FormatVerbId(IEnumerable<ItemTypeVerb> verbs, string name)
        {
            var existing = (verbs ?? Enumerable.Empty<ItemTypeVerb>()).Select(verb => verb.Id);
            return FormatUniqueAsciiIdentifier(name, existing);
        }

        public static string FormatToNullWhenEmpty(string value)
        {
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>
        /// Writes a GUID in upper case, "{...}" when isCurly is set, otherwise without braces; a
        /// value that is not a GUID is returned unchanged.
        /// </summary>
        public static string FormatClsid(this string clsid, bool isCurly = false)
        {
            if (!Guid.TryParse(clsid?.Trim(), out var guid))
            {
                return clsid;
            }

            return guid.ToString(isCurly ? "B" : "D").ToUpperInvariant();
        }

        /// <summary>
        /// The schema's ASCII identifier: dot-separated parts, each a letter followed by letters and
        /// digits, at most 64 characters. Other characters are dropped, a part that would start with a
        /// digit gets a leading "A", and an empty result becomes "App"; "7-Zip File Manager" becomes
        /// "A7ZipFileManager". A number is appended when the id is already taken.
        /// </summary>
        private static string FormatUniqueAsciiIdentifier(string name, IEnumerable<string> existingIds)
        {
            var taken = new HashSet<string>(existingIds.Where(id => id != null), StringComparer.OrdinalIgnoreCase);
            var identifier = FormatAsciiIdentifier(name);
            var result = identifier;
            for (var i = 1; taken.Contains(result); i++)
            {
                var suffix = i.ToString();
                result = Truncate(identifier, MaxAsciiIdentifierLength - suffix.Length) + suffix;
            }

            return result;
        }

        private static string FormatAsciiIdentifier(string name)
        {
            var parts = (name ?? string.Empty)
                .Split('.')
                .Select(part => new string(part.Where(IsAsciiLetterOrDigit).ToArray()))
                .Where(part => part.Length > 0)
                .Select(part => char.IsDigit(part[0]) ? "A" + part : part);
            var identifier = string.Join(".", parts);
            return identifier.Length == 0 ? "App" : Truncate(identifier, MaxAsciiIdentifierLength).TrimEnd('.');
        }

        private static string Truncate(string value, int length)
        {
            return value.Length > length ? value.Substring(0, length) : value;
        }

        private static bool IsAsciiLetterOrDigit(char c)
        {
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9');
        }
    }
}
