/*
 * Flags each file entry whose target path ends in ".inf", matched case-insensitively, as a
 * possible driver. The shared MSIX base class turns each match into a warning, and the message
 * quotes the entry's source path rather than its target.
 */
using SelraTix.Commons;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace SelraTix.Package.Validation
{
    /// <summary>
    /// Emit a warning if MSIX package tries to add a driver
    /// </summary>
    internal class MsixDriversNotSupportedAttribute : MsixObjectNotSupportedAttribute<FileSystemEntry>
    {
        private static readonly Regex DriversCheckRegex = new Regex(@".*\.inf$",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <inheritdoc />
        protected override bool DoValidate(FileSystemEntry obj, ValidationContext validationContext)
        {
            // An entry with an empty target path is never flagged, while "C:\Drivers\pad.INF"
            // matches.
            return obj.TargetPath.IsNotEmpty() && DriversCheckRegex.IsMatch(obj.TargetPath);
        }

        /// <inheritdoc />
        protected override string GetWarningMessage(FileSystemEntry obj, ValidationContext validationContext)
        {
            return $"Possible driver detected. MSIX does not support device drivers - {obj.SourcePath}";
        }
    }
}
