/*
 * Contract for handling a project action; Order is a default interface member that returns 0
 * unless an implementer overrides it.
 */
namespace MasterWrapper.UI;

internal interface IProjectActionProcessor
{
    void Process(ProjectActionProcessorArgs args);

    int Order(ProjectActionProcessorArgs args)
    {
        return 0;
    }
}
