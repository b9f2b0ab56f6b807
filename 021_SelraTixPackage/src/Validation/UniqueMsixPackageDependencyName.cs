/*
 * Fails an MSIX package dependency name that occurs on more than one entry of the enclosing
 * MsixPackage's PackageDependencies list. The error is reported against the member being
 * validated.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Package.Metadata;

namespace SelraTix.Package.Validation
{
    [ValidationMetadata(
        Name = "unique name",
        Description = "MSIX package dependency names must be unique.")]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    internal class UniqueMsixPackageDependencyName : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A null or non-string value passes.
            var name = value as string;
            if (name == null)
            {
                return ValidationResult.Success;
            }

            // The MsixPackage is found by walking up the parent validation contexts. If there is
            // no such ancestor, or it has no dependency list, there is nothing to compare against.
            var parent = validationContext.GetParentInstance<MsixPackage>();
            if (parent == null)
            {
                return ValidationResult.Success;
            }

            if (parent.PackageDependencies == null)
            {
                return ValidationResult.Success;
            }

            // The validated name is itself one of the dependencies, so one match is the entry
            // itself and two or more mean a duplicate. Each entry that shares the name reports the
            // error for itself.
            if (parent.PackageDependencies.Where((pd) => name.Equals(pd.Name)).Count() < 2)
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(
                $"Package dependency with the same name cannot be declared more than once.",
                validationContext.MemberName.ToSingletonList());
        }
    }
}
