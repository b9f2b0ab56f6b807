using System.ServiceModel;

namespace SelraTix.Updater.Api
{
    /// <summary>
    /// Callback contract through which the updater service reports each stage of the session.
    /// </summary>
    public interface IUpdateProgress
    {
        [OperationContract]
        void OnReport(UpdateProgress progress);
    }
}
