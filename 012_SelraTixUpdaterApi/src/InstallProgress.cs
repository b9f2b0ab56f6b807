using System.Runtime.Serialization;

namespace SelraTix.Updater.Api
{
    /// <summary>
    /// Installer state; Progress (0 to 1) is meaningful only in the Install phase.
    /// </summary>
    [DataContract]
    public class InstallProgress
    {
        [DataMember]
        public InstallPhase Phase { get; set; }

        [DataMember]
        public double Progress { get; set; }
    }
}
