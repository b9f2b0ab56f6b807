/*
 * Asynchronous variant of the project action processor contract, taking the same argument object.
 */
using System.Threading.Tasks;

namespace MasterWrapper.UI;

internal interface IAsyncProjectActionProcessor : IProjectActionProcessor
{
    Task ProcessAsync(ProjectActionProcessorArgs args);
}
