/*
 * Top composite of each parsed script tree, fixed at depth 0.
 */
namespace SelraTix.AppDeployToolkit;

public class RootFragment : CompositeTextFragment
{
    public RootFragment() : base(0)
    {
    }
}
