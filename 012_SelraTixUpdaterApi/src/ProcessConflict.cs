using System.Runtime.Serialization;

namespace SelraTix.Updater.Api
{
    /// <summary>
    /// Describes a running process that blocks installation, as sent in progress data.
    /// </summary>
    [DataContract]
    public class ProcessConflict
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string ProcessName { get; set; }

        [DataMember]
        public string Path { get; set; }
    }
}
