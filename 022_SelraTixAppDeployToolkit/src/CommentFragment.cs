/*
 * Plain text fragment subtype used to mark comment text.
 */
namespace SelraTix.AppDeployToolkit;

public class CommentFragment(string line)
    : TextFragment(line)
{
}
