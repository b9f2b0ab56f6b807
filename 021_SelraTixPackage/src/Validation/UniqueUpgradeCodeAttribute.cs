/*
 * Checks that an MSI upgrade code appears only once across the parent MsiPackage's UpgradeCode and
 * every SecondaryUpgradeCodes entry. It gathers all non-empty codes from that MsiPackage and
 * normalizes each with FormatUpgradeCode. It then counts case-insensitive matches against the
 * normalized value being validated.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Package.Metadata;

namespace SelraTix.Package.Validation
{
    [ValidationMetadata(
        Name = "unique upgrade code",
        Description = "Upgrade code in <code>$.msi.upgradeCode</code> and <code>$.msi.secondaryUpgradeCodes.n.upgradeCode</code> must be unique.")]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    internal class UniqueUpgradeCodeAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var valueStr = value as string;
            if (valueStr == null)
            {
                return ValidationResult.Success;
            }

            var allUpgradeCodes = new List<string>();
            // msi is dereferenced without a null check, so this attribute requires an MsiPackage
            // somewhere above its member in the context chain.
            var msi = validationContext.GetParentInstance<MsiPackage>();
            if (msi.UpgradeCode.IsNotEmpty())
            {
                allUpgradeCodes.Add(FormatUpgradeCode(msi.UpgradeCode));
            }

            if (msi.SecondaryUpgradeCodes.IsNotEmpty())
            {
                foreach (var secondaryUpgradeCode in msi.SecondaryUpgradeCodes)
                {
                    if (secondaryUpgradeCode.UpgradeCode.IsNotEmpty())
                    {
                        allUpgradeCodes.Add(FormatUpgradeCode(secondaryUpgradeCode.UpgradeCode));
                    }
                }
            }

            // The value is normalized the same way as the collected codes, so braced and unbraced
            // forms match. For example, "{ABC}" and "abc" compare equal under the case-insensitive
            // comparison below.
            valueStr = FormatUpgradeCode(valueStr);

            // Exactly one match means the code occurs only as itself. Two or more matches are
            // duplicates, and zero matches also produce the error.
            if (allUpgradeCodes.Count(all => string.Equals(all, valueStr, StringComparison.OrdinalIgnoreCase)) == 1)
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(
                $"Duplicate upgrade codes detected - \"{valueStr}\". Upgrade code must be unique.",
                validationContext.MemberName.ToSingletonList());
        }

        /// <summary>
        /// Removes leading '{' and trailing '}' characters, then surrounding whitespace. For
        /// example, "{1234-ABCD}" becomes "1234-ABCD".
        /// </summary>
        private string FormatUpgradeCode(string upgradeCode)
        {
            return upgradeCode.TrimStart('{').TrimEnd('}').Trim();
        }
    }
}
