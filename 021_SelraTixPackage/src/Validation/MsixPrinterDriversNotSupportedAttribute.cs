/*
 * Flags each registry entry that sets a value named "Printer Driver" under a key below HKLM's
 * Print\Printers, and reports it as an MSIX warning that quotes the key.
 */
using SelraTix.Commons;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace SelraTix.Package.Validation
{
    /// <summary>
    /// Emit a warning if MSIX package tries to add a printer driver
    /// </summary>
    internal class MsixPrinterDriversNotSupportedAttribute : MsixObjectNotSupportedAttribute<Registry>
    {
        private static readonly Regex PrinterDriversKeyCheck = new Regex(@"HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Print\\Printers\\[^\\]+",
                RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// This pattern is anchored at both ends, so only the whole name "Printer Driver", in any
        /// letter case, matches; the key pattern is unanchored and needs one printer segment after
        /// Printers.
        /// </summary>
        private static readonly Regex PrinterDriversNameCheck = new Regex(@"^Printer Driver$",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);
        
        /// <inheritdoc />
        protected override bool DoValidate(Registry obj, ValidationContext validationContext)
        {
            return obj.Key.IsNotEmpty() && obj.Name.IsNotEmpty() && PrinterDriversKeyCheck.IsMatch(obj.Key) &&
                   PrinterDriversNameCheck.IsMatch(obj.Name);
        }

        /// <inheritdoc />
        protected override string GetWarningMessage(Registry obj, ValidationContext validationContext)
        {
            return $"MSIX does not support printer drivers - {obj.Key}";
        }
    }
}
