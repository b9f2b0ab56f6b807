/*
 * Text fragment subtype for here-string text; phase reindenting skips it.
 */
namespace SelraTix.AppDeployToolkit;

public class HereStringFragment(string line)
    : TextFragment(line)
{
}
