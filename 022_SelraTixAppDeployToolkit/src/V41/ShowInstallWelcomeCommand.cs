/*
 * A version 4.1 welcome-command wrapper that treats -MinimizeWindows as a bare switch. The switch
 * being present means true; setting true adds it with an empty value, and setting false removes
 * it.
 */
namespace SelraTix.AppDeployToolkit.V41;

public class ShowInstallWelcomeCommand : V4.ShowInstallWelcomeCommand
{
    public ShowInstallWelcomeCommand(CompositeTextFragment ownerFragment, IReadOnlyCollection<string> commandOrder) : base(
        ownerFragment, commandOrder)
    {
    }

    public override bool MinimizeWindows
    {
        get => HasArgument("-MinimizeWindows");
        set
        {
            if (value)
                AddCommandArgument("-MinimizeWindows", "");
            else
                RemoveCommandArgument("-MinimizeWindows");
        }
    }
}
