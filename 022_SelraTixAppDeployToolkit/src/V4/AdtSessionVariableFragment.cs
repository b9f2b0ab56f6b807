using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.V4
{
    /// <summary>
    /// A fragment grouping the sub-fragments that make up a single
    /// <c>$adtSession</c> variable assignment (e.g. <c>AppName = 'Foo'</c>).
    /// </summary>
    public class AdtSessionVariableFragment(int depth) : CompositeTextFragment(depth)
    {
    }
}
