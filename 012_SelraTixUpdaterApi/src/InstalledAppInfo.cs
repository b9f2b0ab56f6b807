using System.Runtime.Serialization;

namespace SelraTix.Updater.Api
{
    /// <summary>
    /// The installed app being updated, as named in the App section of the config.
    /// </summary>
    [DataContract]
    public class InstalledAppInfo
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Version { get; set; }
    }
}
