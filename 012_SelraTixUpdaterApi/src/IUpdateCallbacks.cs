/*
 * A WCF operation that receives update progress and answers with an UpdateProgressResult.
 */
using System.ServiceModel;

namespace SelraTix.Updater.Api
{
    public interface IUpdateCallbacks
    {
        [OperationContract]
        UpdateProgressResult HandleProgress(UpdateProgress progress);
    }
}
