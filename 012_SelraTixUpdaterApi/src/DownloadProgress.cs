using System.Runtime.Serialization;

namespace SelraTix.Updater.Api
{
    /// <summary>
    /// Download state; CurrentFileIndex counts from 1 and CurrentFileProgress runs from 0 to 1.
    /// </summary>
    [DataContract]
    public class DownloadProgress
    {
        [DataMember]
        public string CurrentFileName { get; set; }

        [DataMember]
        public int CurrentFileIndex { get; set; }

        [DataMember]
        public int TotalFiles { get; set; }

        [DataMember]
        public double CurrentFileProgress { get; set; }
    }
}
