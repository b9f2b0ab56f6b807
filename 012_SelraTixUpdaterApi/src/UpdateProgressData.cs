using System.Runtime.Serialization;

namespace SelraTix.Updater.Api
{
    /// <summary>
    /// What a progress report carries; every report has one, and the parts that do not apply to its stage
    /// stay null.
    /// </summary>
    [DataContract]
    public class UpdateProgressData
    {
        [DataMember]
        public InstalledAppInfo App { get; set; }

        [DataMember]
        public UpdateCheckResult UpdateCheckResult { get; set; }

        [DataMember]
        public DownloadProgress Download { get; set; }

        [DataMember]
        public InstallProgress Install { get; set; }

        [DataMember]
        public ProcessConflict[] ProcessConflicts { get; set; }

        /// <summary>
        /// True once the update is being cancelled.
        /// </summary>
        [DataMember]
        public bool Cancel { get; set; }
    }
}
