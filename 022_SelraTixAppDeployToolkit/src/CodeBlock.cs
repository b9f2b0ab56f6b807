/*
 * Composite fragment that holds a code block's child fragments at a nesting depth.
 */
namespace SelraTix.AppDeployToolkit;

public class CodeBlock(int depth)
    : CompositeTextFragment(depth)
{
}
