/*
 * Composite fragment for one command: reading Text joins its children, while setting Text replaces
 * every child with a single plain fragment.
 */
namespace SelraTix.AppDeployToolkit;

public class CommandFragment(int depth)
    : CompositeTextFragment(depth)
{
    public CommandFragment(string command, int depth) : this(depth)
    {
        this.Children.Add(new TextFragment(command));
    }

    public override string Text
    {
        get => base.Text;
        set
        {
            this.Children.Clear();
            this.Children.Add(new TextFragment(value));
        }
    }
}
