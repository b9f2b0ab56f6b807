/*
 * Applies the required check only when the enclosing Package lists the MSIX output type. Any value
 * passes when no parent Package is found, when its OutputTypes is null, or when MSIX is not
 * listed.
 */
using SelraTix.Package.Metadata;
using System.ComponentModel.DataAnnotations;

namespace SelraTix.Package.Validation
{
    [ValidationMetadata(Name = "msix required", Description = "Validates that the property's value is neither null nor an empty string. Property is only validated when <code>$.outputType</code> contains <code>msix</code> value.")]
    internal class MsixRequiredAttribute : ValidationAttribute
    {
        private static readonly RequiredAttribute RequiredAttribute = new RequiredAttribute();

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var package = validationContext.GetParentInstance<Package>();
            if ((package == null) || (package.OutputTypes == null) || (!package.OutputTypes.Contains(OutputType.Msix)))
            {
                return ValidationResult.Success;
            }

            // RequiredAttribute resolves to the class in this namespace, so here null, blank
            // strings and empty collections fail.
            return RequiredAttribute.GetValidationResult(value, validationContext);
        }
    }
}
