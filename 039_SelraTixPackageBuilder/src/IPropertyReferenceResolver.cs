namespace SelraTix.Package.Builder;

public interface IPropertyReferenceResolver
{
    /// <summary>
    /// Resolves the build properties ("$.name" = value) in the package text before it is read.
    /// </summary>
    string ReplaceAllReferences(string packageText, IDictionary<string, string> properties);
}
