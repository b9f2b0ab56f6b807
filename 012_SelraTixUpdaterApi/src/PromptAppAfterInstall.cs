/*
 * Describes one program entry: display name, file path, arguments and Order. UpdateProgress
 * declares arrays of it as a known type.
 */
using System.Runtime.Serialization;

namespace SelraTix.Updater.Api
{
    [DataContract]
    public class PromptAppAfterInstall
    {
        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string FilePath { get; set; }

        [DataMember]
        public string Arguments { get; set; }

        [DataMember]
        public int Order { get; set; }
    }
}
