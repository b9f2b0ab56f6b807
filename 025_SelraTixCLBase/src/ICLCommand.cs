/*
 * Contract for dispatch: the alias names, and a handler that gets the full argument array.
 */
namespace SelraTix.CLBase
{
    public interface ICLCommand
    {
        string[] Commands { get; }

        void Execute(string[] args);
    }
}
