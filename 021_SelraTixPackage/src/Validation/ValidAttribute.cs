/*
 * Carries DataAnnotations validation into a nested object, or into each item of a collection,
 * because Validator does not descend into property values on its own. Each child is validated in a
 * context made by NewChildContext. That lets attributes deeper down find their ancestors through
 * GetParentInstance. Results are gathered into a CompositeValidationResult named after this
 * member.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections;
using System.Collections.Generic;
using SelraTix.Commons;

namespace SelraTix.Package.Validation
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    internal class ValidAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
            {
                return ValidationResult.Success;
            }

            var composite = new CompositeValidationResult(validationContext.MemberName, flatten: false);
            // Collections are validated item by item. Each item's results are wrapped with the
            // item's index, so errors can be traced to the entry.
            var valueEnum = value as IEnumerable;
            if (valueEnum != null)
            {
                int i = 0;
                foreach (var obj in valueEnum)
                {
                    var subAggreateResult = new EnumeratedCompositeValidationResult(validationContext.MemberName, i);
                    var enumResults = new List<ValidationResult>();
                    // validateAllProperties: true makes every property's validation attributes
                    // run, not only Required ones. The boolean return is ignored because the
                    // collected results carry the outcome.
                    Validator.TryValidateObject(obj, validationContext.NewChildContext(obj), enumResults, validateAllProperties: true);
                    subAggreateResult.AddResults(enumResults);
                    composite.AddResult(subAggreateResult);
                    i++;
                }
            }
            else
            {
                var results = new List<ValidationResult>();
                // A single nested object is validated the same way, and its results are added
                // directly without an index wrapper.
                Validator.TryValidateObject(value, validationContext.NewChildContext(value), results, validateAllProperties: true);
                composite.AddResults(results);
            }

            // Returns Success when nothing was found. The composite is not flattened, so nested
            // results keep this member in their path.
            return composite.Results.IsNotEmpty() ? composite : ValidationResult.Success;
        }
    }
}
