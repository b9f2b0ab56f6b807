using System.ServiceModel;

namespace SelraTix.Updater.Api
{
    /// <summary>
    /// Callback contract through which the updater service reports each stage and receives the
    /// user's answer.
    /// </summary>
    public interface IUpdateProgress
    {
        [OperationContract]
        UpdateProgressResponse Report(UpdateProgress progress);
    }
}
