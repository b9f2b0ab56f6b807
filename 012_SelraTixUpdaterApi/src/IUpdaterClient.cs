/*
 * Runs an update and sends progress reports to the given callback.
 */
using System.Threading.Tasks;

namespace SelraTix.Updater.Api
{
    public interface IUpdaterClient
    {
        Task Update(IUpdateProgress progress);
    }
}
