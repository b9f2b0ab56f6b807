/*
 * Duplex contract: progress returns through IUpdateProgress callbacks, and Connect failures arrive
 * as UpdaterServiceFault.
 */
using System.ServiceModel;
using System.Threading.Tasks;

namespace SelraTix.Updater.Api
{
    [ServiceContract(CallbackContract = typeof(IUpdateProgress))]
    public interface IUpdater
    {
        [OperationContract]
        [FaultContract(typeof(UpdaterServiceFault))]
        Task Connect();
    }
}
