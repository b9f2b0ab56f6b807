/*
 * Holds one reported problem and cannot be changed: its message, a "$"-rooted path to the
 * offending member, and whether it is an error or a warning.
 */
namespace SelraTix.Package.Validation
{
    public class PackageValidationResult
    {
        public PackageValidationResult(string message, string xPath, Severity severity)
        {
            Message = message;
            XPath = xPath;
            Severity = severity;
        }

        public string Message { get; }
        public string XPath { get; }
        public Severity Severity { get; }
    }
}
