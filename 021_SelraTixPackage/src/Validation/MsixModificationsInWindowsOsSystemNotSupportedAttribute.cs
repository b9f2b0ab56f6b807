/*
 * Flags each file entry whose target path names one of the hosts-style files under
 * C:\Windows\System32\drivers\etc, and reports it as an MSIX warning that quotes the entry's
 * source path.
 */
using SelraTix.Commons;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace SelraTix.Package.Validation
{
    /// <summary>
    /// Emit a warning if MSIX package tries to do modifications in Windows OS
    /// </summary>
    internal class MsixModificationsInWindowsOsSystemNotSupportedAttribute : MsixObjectNotSupportedAttribute<FileSystemEntry>
    {
        /// <summary>
        /// Each file name must end the path, so "...\etc\hosts" matches but "...\etc\hosts.bak"
        /// does not; letter case is ignored.
        /// </summary>
        private static readonly Regex ModCheck = new Regex(@"C:\\Windows\\System32\\drivers\\etc\\(networks$|protocol$|services$|hosts$|hosts.ics$|lmhosts.sam$)",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <inheritdoc />
        protected override bool DoValidate(FileSystemEntry obj, ValidationContext validationContext)
        {
            return obj.TargetPath.IsNotEmpty() && ModCheck.IsMatch(obj.TargetPath);
        }

        /// <inheritdoc />
        protected override string GetWarningMessage(FileSystemEntry obj, ValidationContext validationContext)
        {
            return $"MSIX does not support modifications in Windows OS - {obj.SourcePath}";
        }
    }
}
