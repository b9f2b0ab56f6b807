/*
 * Severity of a validation finding, either a warning or an error.
 */
namespace SelraTix.Package.Validation;

public enum Severity
{
	WARNING,
	ERROR
}
