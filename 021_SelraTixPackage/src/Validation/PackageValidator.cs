/*
 * Validates a Package with the data-annotation Validator and turns the results into flat records,
 * each tagged with a path. Attributes on the Package type are first applied to the package as a
 * value; then TryValidateObject runs the property attributes, and both steps add to one list.
 * Composite results are walked recursively, gathering the chain of non-flattened parents that
 * CalculateXPath turns into a "$"-rooted path. Each leaf with a message becomes one record, a
 * warning when it is a WarningResult and an error otherwise.
 */
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelraTix.Commons;
using System.Reflection;

namespace SelraTix.Package.Validation
{
    public class PackageValidator : IPackageValidator
    {
        public List<PackageValidationResult> Validate(Package package)
        {
            var packageValidationResults = new List<PackageValidationResult>();
            var dotNetValidationResults = new List<ValidationResult>();
            var validationContext = new ValidationContext(package);
            var attributes = typeof(Package).GetCustomAttributes<ValidationAttribute>().ToList();
            Validator.TryValidateValue(package, validationContext, dotNetValidationResults, attributes);
            Validator.TryValidateObject(package, validationContext, dotNetValidationResults, validateAllProperties: true);

            CollectValidationResults(packageValidationResults, dotNetValidationResults);
            return packageValidationResults;
        }

        private void CollectValidationResults(List<PackageValidationResult> packageValidationResults, IReadOnlyCollection<ValidationResult> dotNetValidationResults, List<CompositeValidationResult> parents = null)
        {
            if (parents == null)
            {
                parents = new List<CompositeValidationResult>();
            }

            foreach (var result in dotNetValidationResults)
            {
                if (result is CompositeValidationResult compositeValidationResult)
                {
                    // A flattened composite passes its children on with the current parents, so it
                    // adds no path segment.
                    if (compositeValidationResult.Flatten)
                    {
                        CollectValidationResults(packageValidationResults, compositeValidationResult.Results, parents);
                    }
                    else
                    {
                        // A new list for each branch keeps sibling composites from seeing each
                        // other's parents.
                        var nextParents = new List<CompositeValidationResult>();
                        nextParents.AddRange(parents);
                        nextParents.Add(compositeValidationResult);
                        CollectValidationResults(packageValidationResults, compositeValidationResult.Results, nextParents);
                    }
                }
                else if (result.ErrorMessage.IsNotEmpty())
                {
                    // Leaves with an empty message produce no record.
                    var xPath = CalculateXPath(result, parents);
                    var severity = Severity.ERROR;
                    if (result is WarningResult)
                    {
                        severity = Severity.WARNING;
                    }

                    packageValidationResults.Add(new PackageValidationResult(result.ErrorMessage, xPath, severity));
                }
            }
        }

        private string CalculateXPath(ValidationResult result, List<CompositeValidationResult> parents)
        {
            var xPath = new StringBuilder();
            xPath.Append("$");

            foreach (var parent in parents)
            {
                if (parent is EnumeratedCompositeValidationResult enumerated)
                {
                    // An enumerated parent adds its item index instead of a name, e.g. ".2" for
                    // the third item.
                    xPath.Append($".{enumerated.Index}");
                }
                else
                {
                    var memberNames = string.Join(string.Empty, parent.MemberNames);
                    xPath.Append("." + memberNames.ToCamelCase());
                }
            }

            xPath.Append("." + string.Join(string.Empty, result.MemberNames).ToCamelCase());
            // When the last segment comes out empty, the path ends in a dot, which TrimEnd
            // removes, so "$.files.2." becomes "$.files.2".
            return xPath.ToString().TrimEnd('.');
        }
    }
}
