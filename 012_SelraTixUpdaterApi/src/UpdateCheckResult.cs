using System.Runtime.Serialization;

namespace SelraTix.Updater.Api
{
    /// <summary>
    /// The installed version and the latest one found by the version lookup.
    /// </summary>
    [DataContract]
    public class UpdateCheckResult
    {
        [DataMember]
        public string CurrentVersion { get; set; }

        [DataMember]
        public string LatestVersion { get; set; }
    }
}
