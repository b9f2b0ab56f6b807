/*
 * StartUpdate returns the session id that UpdaterClient later uses to find the updater log.
 */
using System.ServiceModel;

namespace SelraTix.Updater.Api
{
    [ServiceContract]
    public interface IScheduler
    {
        [OperationContract]
        string StartUpdate();
    }
}
