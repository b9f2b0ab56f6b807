/*
 * Composite fragment subtype that holds a function's child fragments.
 */
namespace SelraTix.AppDeployToolkit;

public class FunctionFragment(int depth)
    : CompositeTextFragment(depth)
{
}
