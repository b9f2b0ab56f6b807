/*
 * Property rule that requires at least one shortcut whenever MSIX output is requested. It checks
 * the decorated list first, then the Msix section's own Shortcuts.
 */
using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Package.Metadata;

namespace SelraTix.Package.Validation
{
    [ValidationMetadata(Name = "at least one msix shortcut required",
        Description = "At least one <code>$.shortcuts</code> object is required to build an MSIX package.")]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    internal class AtLeastOneMsixShortcutRequiredAttribute : ValidationAttribute
    {
        protected override ValidationResult? IsValid(object value, ValidationContext validationContext)
        {
            // The rule applies only to a Package and passes on any other object, so placing it
            // elsewhere has no effect.
            if (validationContext.ObjectInstance is not Package p)
            {
                return ValidationResult.Success;
            }

            // Passes when no output types are set or msix is not among them; for example,
            // OutputTypes [msi] passes with no shortcuts at all.
            if (p.OutputTypes.IsEmpty()
                || !p.OutputTypes!.Contains(OutputType.Msix))
            {
                return ValidationResult.Success;
            }

            // Any element in the decorated collection satisfies the rule, even a null one, because
            // Cast<object> does not filter nulls.
            if (value is IEnumerable list && list.Cast<object>().Any())
            {
                return ValidationResult.Success;
            }

            // Shortcuts in the Msix section are accepted as a substitute. With OutputTypes [msix],
            // an empty top-level list and no Msix section, the error below is returned for this
            // member.
            if (p.Msix is not null
                && p.Msix.Shortcuts.IsNotEmpty())
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(
                "At least one $.shortcuts object is required to build an MSIX package.",
                validationContext.MemberName.ToSingletonList());
        }
    }
}
