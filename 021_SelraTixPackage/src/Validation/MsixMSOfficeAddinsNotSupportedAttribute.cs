/*
 * Flags registry entries and file entries that look like Office add-in registrations, and reports
 * each one as an MSIX warning through the shared base class. Because the element type is object, a
 * list of either kind is checked, and each element is routed by its runtime type; elements of any
 * other type are never flagged. Registry entries match on the key alone, or on the key plus the
 * value name, and file entries match on the target path. The warnings quote the registry key or
 * the file's source path.
 */
using SelraTix.Commons;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace SelraTix.Package.Validation
{
    /// <summary>
    /// Emit a warning if MSIX package tries to add MS Office add-ins
    /// </summary>
    internal class MsixMSOfficeAddinsNotSupportedAttribute : MsixObjectNotSupportedAttribute<object>
    {
        /// <summary>
        /// Matches a key under HKLM SOFTWARE, with or without WOW6432Node, then
        /// Microsoft\Office\&lt;segment&gt;\Addins\&lt;name&gt;, e.g.
        /// "...\Office\Excel\Addins\MyAddin". The pattern is unanchored, so it may occur inside a
        /// longer key.
        /// </summary>
        private static readonly Regex RegistryKeyCheck1 = new Regex(@"HKEY_LOCAL_MACHINE\\(SOFTWARE|SOFTWARE\\WOW6432Node)+\\Microsoft\\Office\\[^\\]+\\Addins\\[^\\]+",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private static readonly Regex RegistryKeyCheck2 = new Regex(@"HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Office\\[^\\]+\\Excel\\Options",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// The pattern is unanchored, so "OPEN", "OPEN2" and any name that contains "OPEN" all
        /// match.
        /// </summary>
        private static readonly Regex RegistryNameCheck2 = new Regex(@"OPEN\d*",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Each alternative needs one more path segment after the startup folder, so a path that
        /// names only the folder itself does not match.
        /// </summary>
        private static readonly Regex FileCheck1 = new Regex(@"C:\\(Program Files|Program Files \(x86\))\\Microsoft Office(\\root)*\\Office\d+\\(STARTUP|XLSTART)\\[^\\]+|C:\\Users\\[^\\]+\\AppData\\Roaming\\Microsoft\\(Excel\\XLSTART|Word\\STARTUP)\\[^\\]+",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private static readonly Regex FileCheck2 = new Regex(@".*\.vsto$",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <inheritdoc />
        protected override bool DoValidate(object obj, ValidationContext validationContext)
        {
            if (obj is Registry registry)
            {
                return HasRegistryOfficeAddins(registry);
            }
            if (obj is FileSystemEntry file)
            {
                return HasFileOfficeAddins(file);
            }
            return false;
        }

        /// <inheritdoc />
        protected override string GetWarningMessage(object obj, ValidationContext validationContext)
        {
            if (obj is FileSystemEntry file)
            {
                return $"MSIX does not support MS Office add-ins - {file.SourcePath}";
            }
            if (obj is Registry registry)
            {
                return $"MSIX does not support MS Office add-ins - {registry.Key}";
            }
            // Reached only for an element that is neither a file entry nor a registry entry, and
            // DoValidate never flags such an element.
            return $"MSIX does not support MS Office add-ins.";
        }

        /// <summary>
        /// The first check uses the key alone; the Excel Options check needs both key and value
        /// name to be non-empty and to match, so the Options key alone is not enough.
        /// </summary>
        private bool HasRegistryOfficeAddins(Registry registry)
        {
            // Try to find all add-ins of MS Office, e.g. all VSTO add-ins
            if (registry.Key.IsNotEmpty() && RegistryKeyCheck1.IsMatch(registry.Key))
            {
                return true;
            }

            // Try to find Excel XLL add-in
            if (registry.Key.IsNotEmpty() && registry.Name.IsNotEmpty() &&
                RegistryKeyCheck2.IsMatch(registry.Key) && RegistryNameCheck2.IsMatch(registry.Name))
            {
                return true;
            }

            return false;
        }

        private bool HasFileOfficeAddins(FileSystemEntry file)
        {
            if (file.TargetPath.IsNotEmpty())
            {
                // Try to find COM or Excel add-ins by well-known location
                if (FileCheck1.IsMatch(file.TargetPath))
                {
                    return true;
                }

                // Try to find all VSTO add-ins
                if (FileCheck2.IsMatch(file.TargetPath))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
