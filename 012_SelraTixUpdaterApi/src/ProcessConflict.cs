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
        public string Name { get; set; }

        [DataMember]
        public string Path { get; set; }

        /// <summary>
        /// Why the process blocks the update, as shown to the user.
        /// </summary>
        [DataMember]
        public string Reason { get; set; }
    }
}
