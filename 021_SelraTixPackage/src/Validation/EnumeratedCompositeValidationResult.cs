/*
 * Composite result for one element of a collection, tagged with its index. Flatten always stays
 * false here.
 */
namespace SelraTix.Package.Validation
{
    internal class EnumeratedCompositeValidationResult : CompositeValidationResult
    {
        private readonly int _index;

        internal EnumeratedCompositeValidationResult(string memberName, int index)
            : base(memberName) => _index = index;

        internal int Index => _index;
    }
}
