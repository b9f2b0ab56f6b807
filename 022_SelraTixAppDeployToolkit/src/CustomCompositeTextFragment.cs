/*
 * Adds nothing to CompositeTextFragment; the constructor passes its level straight to the base.
 */
namespace SelraTix.AppDeployToolkit;

public class CustomCompositeTextFragment : CompositeTextFragment
{
    public CustomCompositeTextFragment(int level) : base(level) { }
}
