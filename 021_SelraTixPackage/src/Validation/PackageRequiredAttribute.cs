/*
 * Lets a required member of a Package be satisfied either on the Package itself or, when the
 * common value is empty, on every enabled MSI or MSIX sub-package. On a BasePackage that is not a
 * Package, only a non-null value is checked, so a sub-package may leave the member unset.
 * Instances of any other type pass.
 */
using SelraTix.Package.Metadata;
using SelraTix.Commons;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace SelraTix.Package.Validation
{
    [ValidationMetadata(Name = "package required", Description = "Validates that the property's value is neither null nor an empty string nor an empty array. The value must pass validation at either the common or package-specific level.")]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class PackageRequiredAttribute : RequiredAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var package = validationContext.ObjectInstance as Package;
            if (package != null)
            {
                //do we meet the requirement at the common level?
                if (base.IsValid(value, validationContext) == ValidationResult.Success)
                {
                    return ValidationResult.Success;
                }

                //if we don't have specific packages defined, then return an error indicating validation failed
                if (package.Msi is null && package.Msix is null)
                {
                    // Neither sub-package exists, so the failure at the common level is final.
                    return new ValidationResult(ErrorMessage ?? "Value is required.",
                        memberNames: validationContext.MemberName.ToSingletonList());
                }

                // A sub-package counts only when it is set and its output type is listed, so a set
                // MSI section is ignored if OutputTypes lacks MSI.
                var specificPackages = new List<BasePackage>();
                if (package.Msi != null && package.OutputTypes.IsNotEmpty() && package.OutputTypes.Contains(OutputType.Msi))
                {
                    specificPackages.Add(package.Msi);
                }
                if (package.Msix != null && package.OutputTypes.IsNotEmpty() && package.OutputTypes.Contains(OutputType.Msix))
                {
                    specificPackages.Add(package.Msix);
                }

                //do we meet the requirement at the specific level?
                var configuredAtSpecificLevel = specificPackages.SelectMany(specificPackage =>
                    specificPackage.GetType().GetProperties()
                        .Where(p => p.Name.Equals(validationContext.MemberName))
                        .Select(p => p.GetValue(specificPackage))).All(by => base.IsValid(by, validationContext) == ValidationResult.Success);
                // Reflection reads the property with the same name on each sub-package's runtime
                // type, and a type without such a property adds no value, so it cannot fail the
                // check. All over an empty sequence is true, so the count test stops an empty list
                // from passing. For example, an empty Package.Name with MSI enabled and Msi.Name
                // "App" succeeds.
                if ((specificPackages.Count > 0) & configuredAtSpecificLevel)
                {
                    return ValidationResult.Success;
                }

                //return an error indicating validation failed
                return new ValidationResult(ErrorMessage ?? "Value is required.",
                    memberNames: validationContext.MemberName.ToSingletonList());
            }

            if (validationContext.ObjectInstance is BasePackage && value != null)
            {
                return base.IsValid(value, validationContext) == ValidationResult.Success ? ValidationResult.Success : new ValidationResult(ErrorMessage ?? "Value is required.",
                        memberNames: validationContext.MemberName.ToSingletonList());
            }

            return ValidationResult.Success;
        }
    }
}
