/*
 * Contract for commands that the executor looks up by name and runs.
 */
namespace BriroVexCL
{
    public interface ICLCommand
    {
        void Execute(string[] args);

        string CommandName { get; }
    }
}
