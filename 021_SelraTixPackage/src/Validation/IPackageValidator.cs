/*
 * Checks a package and returns its findings as a list of validation results.
 */
using System.Collections.Generic;

namespace SelraTix.Package.Validation;

public interface IPackageValidator
{
	List<PackageValidationResult> Validate(SelraTix.Package.Package package);
}
