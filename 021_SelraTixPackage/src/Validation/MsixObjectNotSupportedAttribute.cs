using SelraTix.Commons;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace SelraTix.Package.Validation
{
    /// <summary>
    /// Emit a warning if MSIX package tries to use some capabilities that are not supported
    /// </summary>
    internal abstract class MsixObjectNotSupportedAttribute<T> : ValidationAttribute
    {
        /// <inheritdoc />
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The root Package is found either as a parent or as the object under validation, so
            // the rule works on root properties and on nested packages.
            var rootParent = validationContext.GetParentInstance<Package>() ??
                              validationContext.ObjectInstance as Package;

            // Warnings are only raised when the output types include Msix.
            if (rootParent.OutputTypes.IsEmpty() || (!rootParent.OutputTypes.Contains(OutputType.Msix)))
            {
                return ValidationResult.Success;
            }

            var parent = validationContext.GetParentInstance<BasePackage>() ??
                         validationContext.ObjectInstance as BasePackage;

            // Only the root package and the MSIX-specific package are checked. Properties of the
            // MSI-specific package never warn.
            if (!(parent is Package) && !(parent is MsixPackage))
            {
                return ValidationResult.Success;
            }

            var fullCompositeResult = new CompositeValidationResult(validationContext.MemberName);

            // Values that are not sequences of T produce no warnings.
            if (value is System.Collections.Generic.IEnumerable<T> enumerable)
            {
                ValidateEnumerable(enumerable, validationContext, fullCompositeResult);
            }

            // An empty composite collapses to Success, so no empty group reaches the collector.
            return fullCompositeResult.Results.IsNotEmpty() ? fullCompositeResult : ValidationResult.Success;
        }

        private void ValidateEnumerable(System.Collections.Generic.IEnumerable<T> enumerable, ValidationContext validationContext, CompositeValidationResult compositeResult)
        {
            var enumerableLength = enumerable.Count();
            for (var i = 0; i < enumerableLength; i++)
            {
                var obj = enumerable.ElementAt(i);
                if (DoValidate(obj, validationContext))
                {
                    // Each hit is wrapped with its element index, so the reported path becomes
                    // e.g. $.files.2.
                    var compositeValidationResult = new EnumeratedCompositeValidationResult(validationContext.MemberName, i);
                    // The empty member name leaves a trailing dot that CalculateXPath trims.
                    var warning = new WarningResult(GetWarningMessage(obj, validationContext), string.Empty);
                    compositeValidationResult.AddResult(warning);

                    compositeResult.AddResult(compositeValidationResult);
                }
            }
        }

        /// <summary>
        /// Try to validate the object
        /// </summary>
        /// <param name="obj">The object to validate</param>
        /// <param name="validationContext">The context that describes the object being validated</param>
        /// <returns>If true - the object violates this validation rule</returns>
        protected abstract bool DoValidate(T obj, ValidationContext validationContext);

        /// <summary>
        /// Generate a warning message
        /// </summary>
        /// <param name="obj">The object to validate</param>
        /// <param name="validationContext">The context that describes the object being validated</param>
        /// <returns>The warning message</returns>
        protected abstract string GetWarningMessage(T obj, ValidationContext validationContext);
    }
}
