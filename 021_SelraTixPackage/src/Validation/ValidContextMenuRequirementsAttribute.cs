/*
 * Requires a digital signature when context menus are declared and an MSI is among the outputs. It
 * applies to context menus on the top-level Package or on its MsiPackage section, and ignores MSIX
 * sections. A signature on either the Package or its MSI section satisfies it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Package.Metadata;

namespace SelraTix.Package.Validation
{
    [ValidationMetadata(
        Name = "digital signature required - context menu",
        Description = "Windows context menu extensions for MSI packages are enabled through the deployment of a sparse MSIX package that provides identity to Win32 applications. To deploy this sparse MSIX package, a digital signature is required. Therefore, this validator checks if the <code>$.digitalSignature</code> section is provided.")]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    internal class ValidContextMenuRequirementsAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Null values, values that are not ICollection<ContextMenu>, and empty collections
            // pass.
            if (value == null || !(value is ICollection<ContextMenu> contextMenus) || contextMenus.Count == 0)
            {
                return ValidationResult.Success;
            }

            // Context menus declared inside an MSIX section are not subject to this rule.
            if (validationContext.ObjectInstance is MsixPackage)
            {
                return ValidationResult.Success;
            }

            // Resolves the top-level package and the MSI section from whichever object holds the
            // member. For a Package, msi is its own Msi. For an MsiPackage, primary is the
            // enclosing Package.
            Package primary = null;
            MsiPackage msi = null;
            if (validationContext.ObjectInstance is Package p)
            {
                primary = p;
                msi = p.Msi;
            }
            else if (validationContext.ObjectInstance is MsiPackage m)
            {
                primary = validationContext.GetParentInstance<Package>();
                msi = m;
            }

            // The rule applies only when OutputTypes includes Msi. For example, OutputTypes [Msix]
            // passes here.
            if (primary.OutputTypes.IsEmpty() || !primary.OutputTypes.Contains(OutputType.Msi))
            {
                return ValidationResult.Success;
            }

            // Either signature is enough. msi can be null when a Package has no MSI section.
            if (primary?.DigitalSignature is not null || msi?.DigitalSignature is not null)
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(
                "Digital signature ($.digitalSignature or $.msi.digitalSignature) is required to enable context menu extensions for applications installed by MSI packages.",
                validationContext.MemberName.ToSingletonList());
        }
    }
}
