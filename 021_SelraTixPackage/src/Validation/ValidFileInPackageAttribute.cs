/*
 * Checks that a string path matches the target path of some file-system entry in the enclosing
 * package, ignoring case. For a main Package, the path passes if that package holds it, or if
 * every package-typed property of it holds it. For any other owner, it passes if either the main
 * Package or the owner holds it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using SelraTix.Commons;

namespace SelraTix.Package.Validation
{
    [ValidationMetadata(Name = "valid file in package")]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class ValidFileInPackageAttribute : ValidationAttribute
    {

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Values that IsEmpty reports as empty, and values that are not strings, pass here,
            // which leaves presence checks to attributes such as Required.
            if(value.IsEmpty() || !(value is string path)) return ValidationResult.Success;

            BasePackage fieldOwnerPackage = validationContext.FindParentInstance<BasePackage>();
            // The lookup depends on whether the owning instance is the main Package or some other
            // BasePackage.
            switch (fieldOwnerPackage)
            {
                case Package package:
                    if (HasFileInPackage(package, path)) return ValidationResult.Success;
                    // As a fallback, each package-typed property must be non-null and contain the
                    // path. If there are no such properties, All over the empty sequence is true
                    // and the path is accepted.
                    if (fieldOwnerPackage.GetType()
                        .GetProperties()
                        .Where(p => typeof(BasePackage).IsAssignableFrom(p.PropertyType))
                        .Select(p => (BasePackage) p.GetValue(fieldOwnerPackage))
                        .All(specificPackage => specificPackage != null && HasFileInPackage(specificPackage, path))) return ValidationResult.Success;
                    break;
                default:
                    // For a nested package, the main Package is searched before the owner's own
                    // entries.
                    var mainPackage = validationContext.FindParentInstance<Package>();
                    if (HasFileInPackage(mainPackage, path)) return ValidationResult.Success;
                    if(HasFileInPackage(fieldOwnerPackage, path)) return ValidationResult.Success;
                    break;
            }

            // The member name is attached so the failure is reported against the decorated
            // property.
            return new ValidationResult($"Invalid path. File does not exist in package - \"{path}\".", validationContext.MemberName.ToSingletonList());
        }

        private bool HasFileInPackage(BasePackage package, string path)
        {
            // With OrdinalIgnoreCase, "Bin\App.exe" matches an entry whose TargetPath is
            // "bin\app.exe". A null entry list counts as no match.
            return package.FileSystemEntries != null &&
                   package.FileSystemEntries.Any(fse => path.Equals(fse.TargetPath, StringComparison.OrdinalIgnoreCase));
        }
    }
}
